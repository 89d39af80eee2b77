using System.Windows.Forms;
using Localizer = Briritor.Data.Localizer;
using Briritor.Data;

namespace Devices 
{
   /// <summary>
   /// management operations for external add ons
   /// </summary>
   public enum EnumAddOnOps
   {
      /// <summary>
      /// The operation a management call on an add-on should carry out.
      /// </summary>
      aooInit,
      aooDone,
      aooSave,
      aooCheck,
      aooDefault,
   };
}

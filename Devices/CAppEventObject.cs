/*
 * Declares log and handler-action enums and an application event of type aevHandlerAction that
 * carries a handler name, an action name, before/after timing, a selection flag and a cancel flag.
 */
namespace Devices
{
   public enum EnumLogType { lgtInfo,lgtError,lgtDebug };
   public enum EnumHandlerAction { ahaHandlerActionBefore, ahaHandlerActionAfter };

   public class CAppEventHandlerAction : CAppEventObject
   {
      public EnumHandlerAction peAction;
      public string psHandler;
      public string psAction;
      public bool pbSelection;
      public bool pbCancel;

      public CAppEventHandlerAction(EnumHandlerAction eAction, string sHandler, string sAction, bool bSelection) : base(EnumTypeAppEvent.aevHandlerAction)
      {
         this.peAction = eAction;
         this.psHandler = sHandler;
         this.psAction = sAction;
         this.pbSelection = bSelection;
         // Every new event starts uncancelled, because the constructor takes no cancel argument.
         this.pbCancel = false;
      }
   }
}

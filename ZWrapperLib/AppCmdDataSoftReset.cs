/*
 * Command data that adds no fields, only handing its command type to the base class.
 */
namespace ZWrapperLib
{
    public class AppCmdDataSoftReset : AppCmdData
    {
        public AppCmdDataSoftReset(TypeApplicationCommand eAppCmd) : base(eAppCmd)
        {

        }
    }
}

/*
 * Declares the four message box answers: OK, Cancel, Yes and No.
 */
namespace Devices
{
	public enum EnumMessageResult
	{
		mgrOK,
		mgrCancel,
		mgrYes,
		mgrNo
	}
}

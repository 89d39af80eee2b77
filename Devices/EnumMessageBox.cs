/*
 * Declares seven message box kinds, from information to field validation.
 */
namespace Devices
{
	public enum EnumMessageBox
	{
		mgbInformation,
		mgbWarning,
		mgbQuestionYesNo,
		mgbQuestionYesNoCancel,
		mgbDemoMode,
		mgbEmptyField,
		mgbNotValidField
	}
}

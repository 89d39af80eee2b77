using System.Windows.Forms;

namespace Quabemex.Components
{
	/// <summary>
	/// Masked edit box of the time parameters.
	/// </summary>
	public class MaskedEdit : MaskedTextBox
	{
		/// <summary>
		/// A digit in the mask stands for a digit that must be typed (the parameter checks the
		/// value's range itself); any other character is shown as it is, e.g. "59:59,9".
		/// </summary>
		public string InputMask
		{
			set
			{
				string sMask = "";
				foreach (char c in value)
					sMask += char.IsDigit(c) ? "0" : "\\" + c;
				Mask = sMask;
			}
		}
	}
}

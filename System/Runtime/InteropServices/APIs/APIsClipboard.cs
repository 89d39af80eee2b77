using System;
using System.Runtime.InteropServices;
using System.Security;


namespace System.Runtime.InteropServices.APIs
{
/// <summary>
/// APIs für die Zwischenablage
/// </summary>
public class APIsClipboard
{
	#region Clipboard_APIs
	///<summary>
	///<para>The EmptyClipboard function empties the clipboard and frees handles to data in the clipboard. The function then assigns ownership of the clipboard to the window that currently has the clipboard open.&#160;
	///</para>
	///</summary>
	///<returns>
	///<para>true-wenn erfolgreich. Andernfalls false.</para>
	///</returns>
	///<remarks>
	///<para>To set errors to be thrown after calling this method, you must apply this attribute with SetLastError=true. 
	/// The SetLastError flag only applies to a method with an HRESULT or 
	/// retval return value; it doesn't apply to methods that return a value of any other type. 
	/// If a method that doesn't have an HRESULT or retval return value fails,  
	/// the SetLastError(true) parameter won't cause exceptions to be thrown.</para>
	///</remarks>
	[DllImportAttribute("user32.dll")]
	protected static extern bool EmptyClipboard();

	///<summary>
	///<para>Opens the clipboard for examination and prevents other applications from modifying the clipboard content.&#160;
	///</para>
	///</summary>
	///<param name="hWnd">HWND
	///Type: HWND
	///A handle to the window to be associated with the open clipboard. 
	/// If this parameter is NULL, the open clipboard is associated with the current task.
	///</param>
	///<returns>
	///<para>true-wenn erfolgreich. Andernfalls false.</para>
	///</returns>
	///<remarks>
	///<para>To set errors to be thrown after calling this method, you must apply this attribute with SetLastError=true. 
	/// The SetLastError flag only applies to a method with an HRESULT or 
	/// retval return value; it doesn't apply to methods that return a value of any other type. 
	/// If a method that doesn't have an HRESULT or retval return value fails,  
	/// the SetLastError(true) parameter won't cause exceptions to be thrown.</para>
	///</remarks>
	[DllImportAttribute("user32.dll")]
	protected static extern bool OpenClipboard(IntPtr hWnd);

	///<summary>
	///<para>Closes the clipboard.&#160;
	///</para>
	///</summary>
	///<returns>
	///<para>true-wenn erfolgreich. Andernfalls false.</para>
	///</returns>
	///<remarks>
	///<para>To set errors to be thrown after calling this method, you must apply this attribute with SetLastError=true. 
	/// The SetLastError flag only applies to a method with an HRESULT or 
	/// retval return value; it doesn't apply to methods that return a value of any other type. 
	/// If a method that doesn't have an HRESULT or retval return value fails,  
	/// the SetLastError(true) parameter won't cause exceptions to be thrown.</para>
	///</remarks>
	[DllImportAttribute("user32.dll")]
	protected static extern bool CloseClipboard();
	#endregion Clipboard_APIs
	#region Clipboard_Methods

	/// <summary>
	/// <para>Öffnet, löscht und schließt die Zwischenablage. Damit ist sie für andere Anwendungen frei.</para>
	/// </summary>
	/// <param name="hWnd">
	/// <para>Handle des Hauptfensters.</para>
	/// </param>
	/// <returns>
	/// <para>true-Operation erfolgreich, Zwischenablage ist frei. Andernfalls false.</para>
	/// </returns>
	public static  bool ClearClipboard(IntPtr hWnd)
	{
		// Opening fails while another window holds the clipboard. Nothing has been changed then,
		// so the method returns false without closing.
		if (OpenClipboard(hWnd) == false)
			// Fail if we can't open the clipboard...
			return false;

		// The result is kept instead of returned at once, so a successful open is always followed
		// by a close, even when emptying fails.
		bool blRet = EmptyClipboard();
		// Closing releases the clipboard to other applications. Its own result is ignored, so true
		// means only that opening and emptying succeeded.
		CloseClipboard();
		return blRet;
	}
	#endregion Clipboard_Methods
}   // public class APIsClipboard
}   // namespace System.Runtime.InteropServices.APIs

using System;
using System.Runtime.InteropServices;


namespace System.Runtime.InteropServices.APIs
{
/// <summary>
/// APIs für die Controle auf System-Ebene.
/// </summary>
public class APIsComctl32
{
	#region APIs
	///<summary>
	///<para>Retrieves version information of the DLL.&#160;
	///</para>
	///</summary>
	///<param name="pdvi">DLLVERSIONINFO2*
	///Type: DLLVERSIONINFO2*
	///A pointer to a DLLVERSIONINFO2 structure that receives version information about the DLL. 
	/// You must set the cbSize member of the structure to sizeof(DLLVERSIONINFO2) before calling this function.
	///</param>
	///<returns>
	///<para>Returns S_OK if successful, or an error code otherwise.</para>
	///</returns>
	///<remarks>
	///<para>To set errors to be thrown after calling this method, you must apply this attribute with SetLastError=true. 
	/// The SetLastError flag only applies to a method with an HRESULT or 
	/// retval return value; it doesn't apply to methods that return a value of any other type. 
	/// If a method that doesn't have an HRESULT or retval return value fails,  
	/// the SetLastError(true) parameter won't cause exceptions to be thrown.</para>
	///</remarks>
	[DllImportAttribute("Comctl32.dll", CharSet=CharSet.Auto)]
	private static extern int DllGetVersion(ref APIsStructs.DLLVERSIONINFO2 pdvi);
	#endregion APIs
	#region Methods
	/// <summary>
	/// <para>Dient zum Bestimmen der Major-Version.</para>
	/// </summary>
	/// <returns>
	/// <para>Der Wert der Major-Version.</para>
	/// </returns>
	/// <remarks>
	/// <para>Die aufgerufene API-Funtion gibt noch viel mehr Informationen zurück.</para>
	/// </remarks>
	public static int GetMajorVersion()
	{
	APIsStructs.DLLVERSIONINFO2 oInfo;

		oInfo = new APIsStructs.DLLVERSIONINFO2();
		// The size goes into the nested info1 and must cover the whole DLLVERSIONINFO2 before the
		// call.
		oInfo.info1.cbSize = Marshal.SizeOf(typeof(APIsStructs.DLLVERSIONINFO2));

		// The returned code is not checked. If the call leaves the structure untouched, the
		// zero-initialized major version is returned.
		DllGetVersion(ref oInfo);

		return oInfo.info1.dwMajorVersion;
	}
	#endregion Methods
}   // public class APIsComctl32
}   // namespace System.Runtime.InteropServices.APIs

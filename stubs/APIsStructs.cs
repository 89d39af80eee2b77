// Stands in for the APIsStructs class of the TreeListView control's Win32 declarations: the
// DLLVERSIONINFO/DLLVERSIONINFO2 structures that APIsComctl32.DllGetVersion fills.
using System;

namespace System.Runtime.InteropServices.APIs
{
	public class APIsStructs
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct DLLVERSIONINFO
		{
			public int cbSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformID;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DLLVERSIONINFO2
		{
			public DLLVERSIONINFO info1;
			public int dwFlags;
			public ulong ullVersion;
		}
	}
}

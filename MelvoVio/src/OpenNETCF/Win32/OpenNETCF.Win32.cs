/*
 * Wraps coredll's wide-character LoadLibrary and GetModuleHandle. LoadLibrary throws on failure,
 * while GetModuleHandle returns the raw handle unchecked.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenNETCF.Win32
{
	public class Core
	{
		[DllImport("coredll", EntryPoint="GetModuleHandleW", SetLastError=true)]
		internal static extern IntPtr GetModuleHandleCE(string lpszModule);

		[DllImport("coredll", EntryPoint="LoadLibraryW", SetLastError=true)]
		internal static extern IntPtr LoadLibraryCE(string lpszLib);

		public static IntPtr LoadLibrary(string library)
		{
			IntPtr hdll = LoadLibraryCE(library);

			// Any handle from 0 through 31 counts as failure, so a null handle throws with the
			// last Win32 error code.
			if((hdll.ToInt32()<=31)&(hdll.ToInt32()>=0))
			{
                throw new System.Exception("Failed to load library " + library +
					"Error#:" + Marshal.GetLastWin32Error().ToString());
			}
			return hdll;
		}

		public static IntPtr GetModuleHandle(string module)
		{
			return GetModuleHandleCE(module);
		}
	}
}

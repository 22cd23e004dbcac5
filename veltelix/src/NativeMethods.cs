/*
 * Declares P/Invoke entry points into native libraries. These are the device type and count
 * queries in GetSKSB.dll, a loader in skpSqlite.dll, and the WinINet connection check. DriveHelper
 * reads the count as a pointer to an ANSI string.
 */
using System;
using System.Runtime.InteropServices;

namespace veltelix
{
	internal static class NativeMethods
	{
		[DllImport("GetSKSB.dll")]
		internal static extern int GetSKSBType();

		[DllImport("GetSKSB.dll")]
		internal static extern IntPtr GetSKSBCount();

		[DllImport("skpSqlite.dll", EntryPoint = "loadSkpSqlite", CallingConvention = CallingConvention.StdCall, BestFitMapping = false)]
		internal static extern int LoadSkpSqlite(string strNsrsbh, string strSkpDataFile, string strSqliteDllFile, string strTaxControlDataFile, string strBKSkpDataFile);

		[DllImport("winInet.dll ")]
		internal static extern bool InternetGetConnectedState(ref int Flag, int dwReserved);
	}
}

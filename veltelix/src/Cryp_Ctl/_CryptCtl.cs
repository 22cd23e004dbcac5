/*
 * Declares the COM interface of a cryptographic-device control, which is bound by its GUID and
 * called through runtime-implemented stubs. The methods return nothing. Callers read each outcome
 * afterwards from strResult and ErrCode, so those two properties hold whatever the last call left
 * there. DriveHelper calls OpenDevice first, then GetCertInfo, then CloseDevice.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cryp_Ctl
{
    [Guid("B28666A1-EB13-4CE8-9BCD-C83BE40A1BDF")]
    [ComImport]
    public interface _CryptCtl
    {
        [DispId(1073938483)]
        string strResult
        {
            [DispId(1073938483)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1073938483)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1073938485)]
        int ErrCode
        {
            [DispId(1073938485)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [DispId(1073938485)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        /// <summary>
        /// Every parameter is optional, defaulting to empty strings and zero. DriveHelper passes
        /// only a provider name and leaves the rest at these defaults.
        /// </summary>
        [DispId(1610809400)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OpenDevice([In] [MarshalAs(UnmanagedType.BStr)] string strProvider = "", [In] [MarshalAs(UnmanagedType.BStr)] string strContainer = "", [In] int nProvType = 0, [In] [MarshalAs(UnmanagedType.BStr)] string Passwd = "");

        [DispId(1610809401)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void CloseDevice();

        /// <summary>
        /// The requested field arrives in strResult rather than as a return value, so it must be
        /// read before the next call overwrites it.
        /// </summary>
        [DispId(1610809445)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetCertInfo([In] [MarshalAs(UnmanagedType.BStr)] string strCert, [In] int certInfoNo);
    }

}

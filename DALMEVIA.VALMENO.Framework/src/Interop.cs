/*
 * Declarations for asking the shell for a file's icon. The caller fills an SHFILEINFO through
 * SHGetFileInfo, using flags from SHGFI, then frees the returned icon handle with DestroyIcon.
 */
using System;
using System.Runtime.InteropServices;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 取文件图标用到的 Shell32/User32 函数
    /// </summary>
    public static class Interop
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;

            /// <summary>
            /// The bool is ignored. The parameter only gives the struct an explicit constructor
            /// that sets every field.
            /// </summary>
            public SHFILEINFO(bool initialize)
            {
                hIcon = IntPtr.Zero;
                iIcon = 0;
                dwAttributes = 0;
                szDisplayName = "";
                szTypeName = "";
            }
        }

        [Flags]
        public enum SHGFI : uint
        {
            /// <summary>
            /// LargeIcon is zero, so it applies whenever SmallIcon is not set. Combine Icon with
            /// SmallIcon to get the small icon.
            /// </summary>
            Icon = 0x000000100,
            LargeIcon = 0x000000000,
            SmallIcon = 0x000000001,
            UseFileAttributes = 0x000000010
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// An hIcon obtained with the Icon flag belongs to the caller and is released here once it
        /// is no longer drawn.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}

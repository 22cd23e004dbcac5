using System;
using System.Runtime.InteropServices;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 用到的 Win32 窗口函数
    /// </summary>
    public class DllImportManager
    {
        /// <summary>
        /// 切换到指定窗口（fAltTab 为 true 时窗口最小化也会被还原）
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}

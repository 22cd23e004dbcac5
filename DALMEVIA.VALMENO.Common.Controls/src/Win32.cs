/*
 * Declares the user32 ClientToScreen and MoveWindow functions, plus a sequential-layout POINT
 * matching the native struct so it can be passed by ref.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
namespace DALMEVIA.VALMENO.Common.Controls
{
    internal static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
            /// <summary>
            /// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes 2
            /// and 3.5 becomes 4; values outside the int range throw OverflowException.
            /// </summary>
            public POINT(Point pt)
            {
                this.X = Convert.ToInt32(pt.X);
                this.Y = Convert.ToInt32(pt.Y);
            }

        }
        /// <summary>
        /// 将指定的点从客户区坐标转换成屏幕坐标，它使用Pointer结构体来接收屏幕坐标，
        /// 即Win32的POINT结构体类型
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        /// <summary>
        /// Both imports report failure by returning false rather than throwing.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}

using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace DALMEVIA.VALMENO.MainApp.Notice
{
    /// <summary>
    /// Win32窗体操作
    /// </summary>
    internal static class Win32
    {   
        /// <summary>
        /// 在Win32中使用的点坐标的结构。
        /// </summary>
        public struct POINT
        {
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
            /// <summary>
            /// Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4. Values
            /// outside the Int32 range throw OverflowException.
            /// </summary>
            public POINT(Point pt)
            {
                this.X = Convert.ToInt32(pt.X);
                this.Y = Convert.ToInt32(pt.Y);
            }
            public int X;
            public int Y;
        }
   

        /// <summary>
        /// 将工作区坐标转换为指定窗口的屏幕坐标。
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="lpPoint"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        /// <summary>
        /// 更改子窗口，弹出窗口或顶级窗口的大小，位置和Z顺序。 这些窗口由它们在屏幕上出现的顺序排列，
        /// 从最上到最下的位置。如果指定的窗口是顶级窗口，则由它们与操作系统已知的其他顶级窗口的关系确定Z顺序。
        /// 顶部的窗口获得场景最高的优先级，是Z顺序的第一个窗口。
        /// </summary>
        /// <param name="hWnd">窗口句柄。</param>
        /// <param name="X">指定窗口左侧的新位置。</param>
        /// <param name="Y">指定窗口的新位置位于顶部。</param>
        /// <param name="nWidth">指定窗口的新宽度。</param>
        /// <param name="nHeight">指定窗口的新高度。</param>
        /// <param name="bRepaint">指定是否重新绘制窗口。</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}

/*
 * ChromiumWebBrowser subclass that remembers the address it was created with and carries a window
 * ID and info string, which CefBrowser sets on each browser it builds. Its developer-tools
 * wrappers do nothing once the control is disposed.
 */
using CefSharp.WinForms;
using CefSharp;
using System;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    public class DALMEVIAChromiumWebBrowser : ChromiumWebBrowser
    {
        /// <summary>
        /// Set only by the constructor; later navigations do not update it.
        /// </summary>
        public string address;
        public DALMEVIAChromiumWebBrowser(string address) : base(address)
        {
            this.address = address;
        }

        /// <summary>
        /// 窗口ID
        /// </summary>
        public String WindowID;

        /// <summary>
        /// 窗口信息
        /// </summary>
        public String WindowInfo;

        /// <summary>
        /// 显示开发者工具
        /// </summary>
        public void ShowDeveloperTools()
        {
            if (this.IsDisposed)
            {
                return;
            }
            this.ShowDevTools();

        }

        /// <summary>
        /// 关闭开发者工具
        /// </summary>
        public void CloseDeveloperTools()
        {
            if (this.IsDisposed)
            {
                return;
            }
            this.CloseDevTools();

        }
    }
}

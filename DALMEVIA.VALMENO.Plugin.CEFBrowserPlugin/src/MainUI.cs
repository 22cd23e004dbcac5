/*
 * Wraps one CefBrowser, opened at the address given to the constructor, as the control's whole
 * content; the public field lets callers drive it.
 */
using System.Windows.Controls;
using DALMEVIA.VALMENO.Common.CEFLibrary;

namespace DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin
{
    /// <summary>
    /// 插件主界面：只有一个浏览器
    /// </summary>
    public class MainUI : UserControl
    {
        public CefBrowser browser;

        public MainUI(string address)
        {
            browser = new CefBrowser(address);
            Content = browser;
        }
    }
}

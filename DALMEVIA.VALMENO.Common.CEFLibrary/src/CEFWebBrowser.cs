/*
 * Puts a CefBrowser control in as the entire content of a centred 1024 by 700 window. LoadNewPage
 * points that same browser at another address. Closing is turned into hiding, so one window and
 * its browser are kept alive and can be shown again.
 */
using System.ComponentModel;
using System.Windows;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    /// <summary>
    /// 用内置浏览器打开链接的窗口；关闭时只隐藏，以便再次打开
    /// </summary>
    public class CEFWebBrowser : Window
    {
        public CefBrowser browser;

        public CEFWebBrowser(string address, bool isTest = false)
        {
            Width = 1024;
            Height = 700;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            browser = new CefBrowser(address, isTest);
            Content = browser;
        }

        public void LoadNewPage(string address, bool isTest = false)
        {
            browser.LoadUrl(address);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close keeps the window usable, because WPF does not allow a closed
            // window to be shown again; Hide only makes it invisible.
            e.Cancel = true;
            Hide();
        }
    }
}

/*
 * Turns each popup request into an application message instead of a CEF window, choosing the
 * message by target frame name. A missing or empty name, or any name other than _cmd, sends
 * MSG_SHOWEXBROWSER with the URL. The name _cmd closes the current page, sends MSG_NEWBROWSER with
 * the cleaned URL and tears down the browser.
 */
using CefSharp;
using System;
using System.Text;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class LifeSpanHandlerJump : ILifeSpanHandler
    {
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {

        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {

        }

        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            // Null and empty names are treated alike.
            if (targetFrameName == null || targetFrameName == "")
            {
                SystemHelper.SendCustomMessage(MessageType.MSG_SHOWEXBROWSER, targetUrl, 0);
                
            }
            else if (targetFrameName.Equals("_cmd"))
            {
                browserControl.ExecuteScriptAsync("window.close()");
                if (targetUrl.StartsWith("http://home.example/"))
                {
                    targetUrl = targetUrl.Substring(20);
                    targetUrl = System.Web.HttpUtility.UrlDecode(targetUrl,System.Text.Encoding.UTF8);
                }
                SystemHelper.SendCustomMessage(MessageType.MSG_NEWBROWSER, targetUrl, 0);
                // Runs synchronously on the WPF UI thread. Reflection finds HiddenMainShade by
                // name, so the main window must expose it as a public parameterless method, or the
                // call throws.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.Window mainWin = System.Windows.Application.Current.MainWindow;
                    mainWin.GetType().GetMethod("HiddenMainShade").Invoke(mainWin, null);
                    browserControl.Dispose();
                }));

                return true;
            }
            else
            {
                //打开新的窗口

                SystemHelper.SendCustomMessage(MessageType.MSG_SHOWEXBROWSER, targetUrl, 0);

            }
            // Every branch returns true, so CEF never creates the popup itself.
            return true;

        }
    }
}

/*
 * Popup handler that never opens a new window: each popup target loads into the requesting browser
 * itself. Closing proceeds with default handling.
 */
using CefSharp;
using CefSharp.WinForms;
using System.Windows;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class LifeSpanHandler : ILifeSpanHandler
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

        /// <summary>
        /// Returning true cancels the popup. browserControl must be a ChromiumWebBrowser, or the
        /// cast throws.
        /// </summary>
        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            ((ChromiumWebBrowser)browserControl).Load(targetUrl);
            return true;
        }
    }
}

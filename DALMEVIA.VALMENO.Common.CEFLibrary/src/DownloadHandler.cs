/*
 * Download handler that leaves CEF's download callback untouched. It hands each download URL to a
 * new WinForms WebBrowser control, and it ignores progress updates.
 */
using CefSharp;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class DownloadHandler : IDownloadHandler
    {

        public void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            System.Windows.Forms.WebBrowser wb = new System.Windows.Forms.WebBrowser();
            wb.Navigate(downloadItem.Url);
        }

        public void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
        }
    }
}

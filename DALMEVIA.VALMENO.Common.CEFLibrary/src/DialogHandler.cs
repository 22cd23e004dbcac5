/*
 * File dialog handler that returns false for every request, leaving CefSharp to show its default
 * file dialog.
 */
using CefSharp;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class DialogHandler : IDialogHandler
    {
        public bool OnFileDialog(IWebBrowser browserControl, IBrowser browser, CefFileDialogMode mode,
            string title, string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback)
        {
            return false;
        }
    }
}

// Stand-in for CefSharp (see Cef.cs): the browser, frame and handler interfaces with the members the
// client's code calls or implements. The stand-in engine calls no handler.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
        bool IsBrowserInitialized { get; }
        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        bool IsPopup { get; }
        IFrame FocusedFrame { get; }
    }

    public interface IFrame
    {
        bool IsMain { get; }
        bool IsDisposed { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl, int startLine);
    }

    public interface ILifeSpanHandler
    {
        bool DoClose(IWebBrowser browserControl, IBrowser browser);
        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IDialogHandler
    {
        bool OnFileDialog(IWebBrowser browserControl, IBrowser browser, CefFileDialogMode mode, string title, string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback);
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser browserControl, IBrowser browser, IDragData dragData, DragOperationsMask mask);
        void OnDraggableRegionsChanged(IWebBrowser browserControl, IBrowser browser, IList<DraggableRegion> regions);
    }

    public interface IContextMenuHandler
    {
    }

    public interface IRequestHandler
    {
    }

    public interface IDragData
    {
        IList<string> FileNames { get; }
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IFileDialogCallback
    {
    }

    public interface IBeforeDownloadCallback
    {
    }

    public interface IDownloadItemCallback
    {
    }

    /// <summary>
    /// Only Unknown is defined in this stub. The CefSharp enum also has values such as CurrentTab
    /// and NewForegroundTab, so none of those can occur here.
    /// </summary>
    public enum WindowOpenDisposition
    {
        Unknown
    }

    public enum CefFileDialogMode
    {
        Open
    }

    /// <summary>
    /// Only None is defined in this stub. CefSharp also defines flags such as Copy, Link and Move,
    /// so every mask here is empty.
    /// </summary>
    [Flags]
    public enum DragOperationsMask
    {
        None = 0
    }

    public class DownloadItem
    {
        public string Url { get; set; }
    }

    public class DraggableRegion
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Draggable { get; set; }
    }
}

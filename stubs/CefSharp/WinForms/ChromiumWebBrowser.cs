// Stand-in for CefSharp.WinForms.ChromiumWebBrowser (see ../Cef.cs): a plain WinForms control. Like the
// real one it becomes usable once its window handle exists; it then loads its address. A load keeps
// the address and raises FrameLoadStart, AddressChanged (when the address changed) and FrameLoadEnd on
// a worker thread, as the engine's threads do. Registered JS objects go nowhere; no handler is called.
using System;
using System.Threading;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        readonly MainFrame _frame;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            _frame = new MainFrame(this);
        }

        public string Address { get; private set; }

        public bool IsBrowserInitialized { get; private set; }

        public IDownloadHandler DownloadHandler { get; set; }
        public IDialogHandler DialogHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }

        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;

        /// <summary>Pages would see the object under this name; the stand-in has no pages.</summary>
        public void RegisterAsyncJsObject(string name, object objectToBind)
        {
        }

        public IBrowser GetBrowser()
        {
            return _frame;
        }

        public void Load(string url)
        {
            if (IsBrowserInitialized)
            {
                Navigate(url);
            }
            else
            {
                Address = url;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsBrowserInitialized)
            {
                IsBrowserInitialized = true;
                string address = Address;
                Address = null;
                if (!string.IsNullOrEmpty(address))
                {
                    Navigate(address);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            IsBrowserInitialized = false;
            base.Dispose(disposing);
        }

        void Navigate(string url)
        {
            bool changed = url != Address;
            Address = url;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(_frame, url));
                if (changed)
                {
                    AddressChanged?.Invoke(this, new AddressChangedEventArgs(url));
                }
                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(_frame, url));
            });
        }

        /// <summary>The browser's only frame; it is the focused and main frame.</summary>
        class MainFrame : IBrowser, IFrame
        {
            readonly ChromiumWebBrowser _owner;
            public MainFrame(ChromiumWebBrowser owner) { _owner = owner; }
            public bool IsPopup { get { return false; } }
            public IFrame FocusedFrame { get { return this; } }
            public bool IsMain { get { return true; } }
            public bool IsDisposed { get { return _owner.IsDisposed; } }
            public void ExecuteJavaScriptAsync(string code, string scriptUrl, int startLine)
            {
            }
        }
    }
}

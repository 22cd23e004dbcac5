// Stand-in for CefSharp (see Cef.cs): the event arguments of the browser's events.
using System;

namespace CefSharp
{
    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(string address) { Address = address; }
        public string Address { get; private set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IFrame frame, string url) { Frame = frame; Url = url; }
        public IFrame Frame { get; private set; }
        public string Url { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IFrame frame, string url) { Frame = frame; Url = url; }
        public IFrame Frame { get; private set; }
        public string Url { get; private set; }
    }

    /// <summary>Raised by a real engine for a page's console output; the stand-in has no page.</summary>
    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message) { Message = message; }
        public string Message { get; private set; }
    }

    /// <summary>Raised by a real engine when a page fails to load; the stand-in loads no page.</summary>
    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(int errorCode, string errorText) { ErrorCode = errorCode; ErrorText = errorText; }
        public int ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
    }

    /// <summary>The answer to WebBrowserExtensions.EvaluateScriptAsync.</summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}

// Stand-in for the mshtml COM interop (Microsoft.mshtml, Internet Explorer's document object model;
// outside code that NuGet does not serve). Only the members the project calls. The IE WebBrowser
// control hands in the document that implements them (WebBrowser.Document).
namespace mshtml
{
    public interface HTMLDocument
    {
        string url { get; }

        IHTMLElement documentElement { get; }

        IHTMLElement body { get; }
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }

        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
    }

    public interface IHTMLStyle
    {
        string overflow { get; set; }
    }
}

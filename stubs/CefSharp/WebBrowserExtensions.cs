// Stand-in for CefSharp (see Cef.cs): the browser calls that CefSharp gives as extension methods.
// Scripts and HTML are handed to nothing: the stand-in has no script engine and renders no page.
using System.Threading.Tasks;

namespace CefSharp
{
    public static class WebBrowserExtensions
    {
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
        }

        /// <summary>No script runs, so the answer is always unsuccessful.</summary>
        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "no script engine" });
        }

        /// <summary>Loads the address the HTML would be shown under; the HTML itself goes nowhere.</summary>
        public static void LoadHtml(this IWebBrowser browser, string html, string url)
        {
            browser.Load(url);
        }

        public static void ShowDevTools(this IWebBrowser browser)
        {
        }

        public static void CloseDevTools(this IWebBrowser browser)
        {
        }
    }
}

// Stand-in for CefSharp, the Chromium browser engine the client embeds. A browser engine can't be had
// here and is not rebuilt: these are only the types and members the client's code calls. The browser
// keeps the address it is asked to load and raises AddressChanged / FrameLoadStart / FrameLoadEnd for it;
// registered JS objects, scripts and HTML are handed to nothing (there is no page and no script engine).
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>The engine's global start and stop.</summary>
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings, bool shutdownOnProcessExit, bool performDependencyCheck)
        {
            IsInitialized = true;
            return true;
        }

        public static void EnableHighDPISupport()
        {
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    /// <summary>Settings given to Cef.Initialize; the stand-in only keeps them.</summary>
    public class CefSettings
    {
        public Dictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
        public string AcceptLanguageList { get; set; }
        public string Locale { get; set; }
        public string CachePath { get; set; }
        public string UserAgent { get; set; }
    }
}

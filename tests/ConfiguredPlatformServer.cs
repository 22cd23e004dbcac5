using System;
using System.IO;
using DALMEVIA.VALMENO.Framework;
using Stand = PlatformServer.PlatformServer;

namespace Tests
{
    /// <summary>
    /// The platform stand-in at the address tests/app.config gives the client (143URL), started once for
    /// the whole run; tests that go through GlobalManager's server settings use this one.
    /// </summary>
    public static class ConfiguredPlatformServer
    {
        private static readonly Lazy<Stand> server = new Lazy<Stand>(() =>
        {
            string folder = Path.Combine(Path.GetTempPath(), "platform-packages-" + Guid.NewGuid());
            Stand s = new Stand(GlobalManager.instance.get143APIUrl(), folder);
            s.Start();
            return s;
        });

        public static Stand Instance
        {
            get { return server.Value; }
        }
    }
}

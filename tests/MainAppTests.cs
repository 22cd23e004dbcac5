using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.MainApp;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>007 main app: the navigation list its window loads the plug-ins from, and its start arguments.</summary>
    public class MainAppNavListTests
    {
        /// <summary>The request MainWindow.LoadPlugins makes.</summary>
        private static string GetNavList(string url)
        {
            return NetRequestHelper.SendAutoJsonRequest(url, SystemHelper.getSign("{\"areaCode\":\"\",\"clientVersion\":\"1.0\"}"), 10000);
        }

        [Fact]
        public void ServerListIsSavedAndReadBackWhenTheServerFails()
        {
            Assert.NotNull(ConfiguredPlatformServer.Instance);
            NetRequestHelper.getJWT();
            PluginRspModel res = JsonConvert.DeserializeObject<PluginRspModel>(GetNavList(GlobalManager.instance.get143APIUrl("getNavList")));
            Assert.Equal("200", res.status);
            Assert.Contains(res.data, p => p.pluginName == "CEFMainPage" && p.pluginType == 1);
            SystemHelper.saveNavList(res.data, "");

            Assert.Equal("网络连接异常", GetNavList("http://127.0.0.1:1/getNavList"));
            List<PluginModel> offline = SystemHelper.readNavList("");
            Assert.Equal(res.data.Select(p => p.pluginName), offline.Select(p => p.pluginName));
            offline.Sort((x, y) => x.pluginIndex - y.pluginIndex);
            Assert.Equal("CEFMainPage", offline[0].pluginName);
            Assert.True(offline.Zip(offline.Skip(1), (a, b) => a.pluginIndex < b.pluginIndex).All(x => x));
        }

        /// <summary>True when dll (in the build output) defines className implementing an interface named IPlugin.
        /// Read from the metadata: under Mono no IPlugin class can be loaded (its members name WPF types).</summary>
        private static bool DefinesPlugin(string dll, string className)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll + ".dll");
            if (!File.Exists(path))
            {
                return false;
            }
            using (PEReader pe = new PEReader(File.OpenRead(path)))
            {
                MetadataReader md = pe.GetMetadataReader();
                foreach (TypeDefinitionHandle h in md.TypeDefinitions)
                {
                    TypeDefinition t = md.GetTypeDefinition(h);
                    if (md.GetString(t.Namespace) + "." + md.GetString(t.Name) != className)
                    {
                        continue;
                    }
                    foreach (InterfaceImplementationHandle ih in t.GetInterfaceImplementations())
                    {
                        EntityHandle itf = md.GetInterfaceImplementation(ih).Interface;
                        if (itf.Kind == HandleKind.TypeReference && md.GetString(md.GetTypeReference((TypeReferenceHandle)itf).Name) == "IPlugin")
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        [Fact]
        public void EveryPluginTheNavListNamesIsInTheBuildOutput()
        {
            // Entries of type 3 name their own dll and class (MainWindow.InitPlugins); the others use the browser plug-in.
            Assert.True(DefinesPlugin("DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin", "DALMEVIA.VALMENO.Plugin.PluginEntry"));
            List<PluginModel> list = JsonConvert.DeserializeObject<List<PluginModel>>(JsonConvert.SerializeObject(PlatformServer.PlatformServer.NavList("http://127.0.0.1/")));
            foreach (PluginModel p in list.Where(p => p.pluginType == 3))
            {
                Assert.True(DefinesPlugin(p.pluginDll, p.pluginClass), p.pluginDll + " / " + p.pluginClass);
            }
            Assert.False(DefinesPlugin("DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin", "DALMEVIA.VALMENO.Plugin.NoSuchEntry"));
        }
    }

    /// <summary>007 main app: MainAppUpdateBLL.Update, what App.OnStartup hands the command line to.</summary>
    public class MainAppStartTests
    {
        [Fact]
        public void StartArgumentsPickTheStarterAndTheUpdaterHandle()
        {
            string msg = "";
            Assert.False(MainAppUpdateBLL.Update(new string[0], ref msg));
            Assert.Equal("启动参数错误", msg);
            msg = "";
            Assert.False(MainAppUpdateBLL.Update(new[] { "bogus" }, ref msg));
            Assert.Equal("启动参数错误", msg);

            // dkl with two arguments returns before the updater repair task starts.
            msg = "";
            Assert.True(MainAppUpdateBLL.Update(new[] { "DKL", "handle12345" }, ref msg));
            Assert.Equal(StarterType.DKL, MainAppUpdateBLL.instance.Starter);
            Assert.Equal("12345", MainAppUpdateBLL.GetUpdateAppHandle());
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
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
        internal static string GetNavList(string url)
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
            // MainWindow.InitPlugins then creates each plug-in with AssemblyHelper.GetClassAssembly, which under Mono
            // gives null for every IPlugin class (their fields name WPF types): the plug-ins are not created here.
        }
    }

    /// <summary>007 main app: MainAppUpdateBLL.Update, what App.OnStartup hands the command line to, and the wait it then
    /// starts for the updater's message (PipeMessageManager).</summary>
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

        [Fact]
        public void WaitingForTheUpdaterEndsWhenItsPipeIsAlreadyHeld()
        {
            using (new NamedPipeServerStream("mainappPipe", PipeDirection.In, 1))
            {
                var pipe = new PipeMessageManager();
                pipe.WaitMessage();
                UpdateAppTests.WaitFor(() => pipe.IsWaitGetMsg() == PipeWaitMsgSate.OutTime, "the wait to end as OutTime");
            }
        }
    }
}

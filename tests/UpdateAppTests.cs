/*
 * Drives the updater form FormUpdateMain end to end. The constructor makes a temporary root
 * holding readme.txt with "old", points UpdateBLL.AppRootPath at it and makes sure a main-app
 * version is recorded locally. Tests put DALMEVIA_iManager_<version>.zip packages in the server's
 * package folder, run the form on its own STA thread, read and click its private controls through
 * reflection and Invoke, and wait for it to dispose itself. Dispose deletes the packages and
 * restores the recorded version, config values and root path. The repair test instead starts
 * UpdateApp.exe under mono and watches its log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.UpdateApp;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Stand = PlatformServer.PlatformServer;

namespace Tests
{
    /// <summary>
    /// The updater (001): FormUpdateMain run as Program.Main runs it (on its own UI thread, under xvfb), against the
    /// configured platform stand-in, with the main program's folder in a temporary directory.
    /// </summary>
    [Collection("bll")]
    public class UpdateAppTests : IDisposable
    {
        static Stand Server { get { return ConfiguredPlatformServer.Instance; } }

        /// <summary>
        /// A new directory per test, since xUnit makes one instance per test.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "updater-root-" + Guid.NewGuid());
        /// <summary>
        /// These values are read at construction so Dispose can put them back after a test changed
        /// them.
        /// </summary>
        readonly string oldRoot = UpdateBLL.AppRootPath;
        readonly List<string> packages = new List<string>();
        /// <summary>
        /// Used only when no main-app version is recorded; Dispose deletes rows by this org.
        /// </summary>
        readonly string org = "updater-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string curVer;
        readonly string oldCurrentVersion = GlobalManager.instance.GetLastUserInfoConfig("currentVersion");
        readonly string oldSilentVersion = GlobalManager.instance.GetLastUserInfoConfig("slientUpgradeVersion");

        public UpdateAppTests()
        {
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "readme.txt"), "old");
            UpdateBLL.AppRootPath = root;
            UpdateGlobalManager.instance.StartParam.Clear();
            // Without a recorded version the updater has nothing to compare with, so a 1.5.0 row
            // is inserted and curVer read after it.
            if (AppBLL.GetMainAppVersionNew() == "")
            {
                GlobalManager.instance.GetLocalDAL().ExecuteNonQuery("insert into T_OrgApp(OrgID,AppID,AppVer,LocalState) values(@o,'DALMEVIA_iManager','1.5.0','Succ')",
                    new IDataParameter[] { new SQLiteParameter("@o", org) });
            }
            curVer = AppBLL.GetMainAppVersionNew();
        }

        public void Dispose()
        {
            foreach (string p in packages)
            {
                File.Delete(p);
                File.Delete(p + ".txt");
            }
            UpdateGlobalManager.instance.StartParam.Clear();
            // Restores the version the upgrade test overwrote.
            AppBLL.UpdateMainAppVerToLocalDB(curVer);
            GlobalManager.instance.SetLastUserInfoConfig("currentVersion", oldCurrentVersion);
            GlobalManager.instance.SetLastUserInfoConfig("slientUpgradeVersion", oldSilentVersion);
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery("delete from T_OrgApp where OrgID=@o", new IDataParameter[] { new SQLiteParameter("@o", org) });
            UpdateBLL.AppRootPath = oldRoot;
            Directory.Delete(root, true);
        }

        string NewerVersion(int add)
        {
            Version v = new Version(curVer);
            // Build is -1 for a two-part version, hence Math.Max: "1.5" with add 2 gives 1.5.2, as
            // does "1.5.0"; each test uses a different add.
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0) + add).ToString();
        }

        /// <summary>A package on the stand-in: a zip of readme.txt (and update.sql when given).</summary>
        string AddPackage(string file, string readme, string updateSql = null)
        {
            string zip = Path.Combine(Server.PackageFolder, file);
            // The file name may hold a subfolder, as "silent/…" does.
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            using (ZipOutputStream zos = new ZipOutputStream(File.Create(zip)))
            {
                // Entries sit at the zip's root; update.sql is added only when given.
                var files = new Dictionary<string, string> { ["readme.txt"] = readme };
                if (updateSql != null) files["update.sql"] = updateSql;
                foreach (var f in files)
                {
                    zos.PutNextEntry(new ZipEntry(f.Key));
                    byte[] b = System.Text.Encoding.UTF8.GetBytes(f.Value);
                    zos.Write(b, 0, b.Length);
                }
            }
            // Recorded so Dispose deletes the zip and its ".txt" description.
            packages.Add(zip);
            return zip;
        }

        /// <summary>Runs the form on its own STA thread, as Program.Main does.</summary>
        static FormUpdateMain Run(out Thread ui)
        {
            FormUpdateMain form = null;
            // Run returns only once the form exists, so callers can Invoke on it at once.
            ManualResetEvent created = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                // A hidden control made on the UI thread and kept in Tag, so Exited can still post
                // to that thread after the form is disposed.
                Control pump = new Control();
                pump.CreateControl();
                form = new FormUpdateMain(new PipeMessageManager());
                form.Tag = pump;
                created.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread, so a loop that never ends does not keep the test process alive.
            ui.IsBackground = true;
            ui.Start();
            created.WaitOne();
            return form;
        }

        /// <summary>Waits until the form has exited (Application.Exit closes and disposes it). Called from a worker thread,
        /// Exit may leave the UI thread's loop running in this test process, so that loop is asked to end here.</summary>
        static bool Exited(FormUpdateMain form, Thread ui)
        {
            // Polls the form's disposal for up to 60 seconds in 100 ms steps.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!form.IsDisposed && DateTime.Now < end)
            {
                Thread.Sleep(100);
            }
            if (!form.IsDisposed)
            {
                return false;
            }
            ((Control)form.Tag).BeginInvoke(new Action(Application.ExitThread));
            // The join result is ignored; the thread is a background one anyway.
            ui.Join(10000);
            return true;
        }

        static Control Ctl(FormUpdateMain form, string name)
        {
            // Reads a private field of the form by its name; a wrong name fails with a
            // NullReferenceException.
            return (Control)typeof(FormUpdateMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        static string Text(FormUpdateMain form, string name)
        {
            // Invoke runs the read on the form's UI thread and blocks until the text is back.
            return (string)form.Invoke(new Func<string>(() => Ctl(form, name).Text));
        }

        static void Click(FormUpdateMain form, string button)
        {
            // BeginInvoke does not wait, as the click may close the form or block.
            form.BeginInvoke(new Action(() => ((Button)Ctl(form, button)).PerformClick()));
        }

        internal static void WaitFor(Func<bool> done, string what)
        {
            // Fails the test with what in the message after 30 seconds, polling every 100 ms.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void NewerVersionIsShownWithItsDateAndDescriptionAndIgnoreGoesOnToTheMainApp()
        {
            string ver = NewerVersion(1);
            string zip = AddPackage("DALMEVIA_iManager_" + ver + ".zip", "new");
            // The ".txt" beside the zip is the update description shown in labelUpdateDesc.
            File.WriteAllText(zip + ".txt", "修复已知问题");
            Thread ui;
            FormUpdateMain form = Run(out ui);

            // The exit button reads 忽略 once the update information is shown.
            WaitFor(() => Text(form, "buttonExit") == "忽略", "the update information");
            Assert.Equal("当前版本：v" + curVer, Text(form, "labelCurVer"));
            // The date shown is the zip's last write time.
            Assert.Equal(string.Format("最新版本：  v{0}   更新日期：{1:yyyy-MM-dd}", ver, File.GetLastWriteTime(zip)), Text(form, "labelNewVerInfo"));
            Assert.Equal("修复已知问题", Text(form, "labelUpdateDesc"));
            Assert.Equal("确认升级", Text(form, "buttonUpdate"));

            Click(form, "buttonExit");
            Assert.True(Exited(form, ui), "the updater did not exit after 忽略");
            // With no update folder left and readme.txt unchanged, ignoring installed nothing.
            Assert.False(Directory.Exists(Path.Combine(root, "Update", UpdateDefine.MainAppID)));
            Assert.Equal("old", File.ReadAllText(Path.Combine(root, "readme.txt")));
        }

        [Fact]
        public void UpgradeInstallsTheFilesRunsUpdateSqlAndRecordsTheVersion()
        {
            string ver = NewerVersion(2);
            // update.sql creates this table, so finding it proves the script ran on the local
            // database.
            string table = "updater_probe_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AddPackage("DALMEVIA_iManager_" + ver + ".zip", "new", "create table " + table + "(a int);");
            Thread ui;
            FormUpdateMain form = Run(out ui);
            try
            {
                WaitFor(() => Text(form, "buttonExit") == "忽略", "the update information");
                Click(form, "buttonUpdate");
                Assert.True(Exited(form, ui), "the updater did not hand over to the main app");

                Assert.Equal("new", File.ReadAllText(Path.Combine(root, "readme.txt")));
                Assert.NotNull(GlobalManager.instance.GetLocalDAL().ExecuteDataRow("select name from sqlite_master where name='" + table + "'"));
                // The new version is recorded both in the database and in the config.
                Assert.Equal(ver, AppBLL.GetMainAppVersionNew());
                Assert.Equal(ver, GlobalManager.instance.GetLastUserInfoConfig("currentVersion"));
                Assert.False(Directory.Exists(Path.Combine(root, "Update", UpdateDefine.MainAppID)));
            }
            finally
            {
                // Dropped even when an assertion failed.
                GlobalManager.instance.GetLocalDAL().ExecuteNonQuery("drop table if exists " + table);
            }
        }

        [Fact]
        public void UpgradeWithAPackageWhoseMd5DoesNotMatchRollsBackAndSkipGoesOnToTheMainApp()
        {
            string zip = AddPackage("DALMEVIA_iManager_" + NewerVersion(3) + ".zip", "new");
            Thread ui;
            FormUpdateMain form = Run(out ui);

            WaitFor(() => Text(form, "buttonExit") == "忽略", "the update information");
            // The package changes on the server after the client read its MD5.
            File.Delete(zip);
            // Same name, different content, so the downloaded file no longer matches the MD5 the
            // form read.
            AddPackage(Path.GetFileName(zip), "changed");
            Click(form, "buttonUpdate");

            // UpdateFail shows 跳过 before the reason.
            WaitFor(() => Text(form, "lblTip") == "文件校验不一致，升级失败，请联系服务商或稍后再试。", "the failed upgrade");
            Assert.Equal("跳过", Text(form, "buttonExit"));
            // After the failure only the skip button is left.
            Assert.False((bool)form.Invoke(new Func<bool>(() => Ctl(form, "buttonUpdate").Visible)));
            // Files and recorded version are as before: the upgrade was rolled back.
            Assert.Equal("old", File.ReadAllText(Path.Combine(root, "readme.txt")));
            Assert.Equal(curVer, AppBLL.GetMainAppVersionNew());

            Click(form, "buttonExit");
            Assert.True(Exited(form, ui), "the updater did not exit after 跳过");
            Assert.False(Directory.Exists(Path.Combine(root, "Update", UpdateDefine.MainAppID)));
        }

        [Fact]
        public void WithNoUpdateANewerSilentVersionIsInstalledWithoutTheDialog()
        {
            // The main version is current and no silent version is recorded, so only the silent
            // package is offered.
            GlobalManager.instance.SetLastUserInfoConfig("currentVersion", curVer);
            GlobalManager.instance.SetLastUserInfoConfig("slientUpgradeVersion", "");
            string silentVer = curVer + ".7";
            AddPackage("silent/DALMEVIA_iManager_" + silentVer + ".zip", "silent");
            NetRequestHelper.getJWT();
            Thread ui;
            FormUpdateMain form = Run(out ui);

            // No click: the form must install and exit by itself.
            Assert.True(Exited(form, ui), "the updater did not hand over to the main app");
            Assert.Equal("silent", File.ReadAllText(Path.Combine(root, "readme.txt")));
            Assert.Equal(silentVer, GlobalManager.instance.GetLastUserInfoConfig("slientUpgradeVersion"));
            // The silent version is recorded only in the config; the main version stays.
            Assert.Equal(curVer, AppBLL.GetMainAppVersionNew());
        }

        /// <summary>Through Program.Main, in a process of its own (a message box left on a worker thread would stay in
        /// this test process): a copy of the program in root\UpdateApp with the tests' server settings.</summary>
        [Fact]
        public void RepairWithNoUpdateInformationTellsTheUserToReinstall()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string app = Path.Combine(root, "UpdateApp");
            Directory.CreateDirectory(Path.Combine(app, "Config"));
            Directory.CreateDirectory(Path.Combine(root, "DataBase"));
            // Copies the program and its libraries into root/UpdateApp, with DataBase beside it
            // under root.
            foreach (string f in Directory.GetFiles(bin, "*.dll").Concat(new[] { Path.Combine(bin, "UpdateApp.exe") }))
                File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
            // The test's own config becomes the exe's config, so the child process talks to the
            // same server.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(app, "UpdateApp.exe.config"));
            File.Copy(Path.Combine(bin, "Config", "LastInfo.xml"), Path.Combine(app, "Config", "LastInfo.xml"));
            File.Copy(Path.Combine(bin, "DataBase", "invoice.db"), Path.Combine(root, "DataBase", "invoice.db"));
            // The file list names UpdateApp.exe with the MD5 of the copied file.
            File.WriteAllText(Path.Combine(app, "AppFileList.xml"), "<Files><File Name=\"UpdateApp.exe\" MD5=\"" + Md5ToString.MD5File(Path.Combine(app, "UpdateApp.exe")) + "\" /></Files>");
            string log = Path.Combine(app, "AAAUpdateAppLog.log");

            // "updateapp rpm" starts the updater in its repair mode.
            Process p = Process.Start(new ProcessStartInfo("mono", "UpdateApp.exe updateapp rpm") { WorkingDirectory = app, UseShellExecute = false });
            try
            {
                WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("参数为修复主程序，但未获取到升级信息，提示重装。"), "the repair to give up");
                // A second later the process must still be running, held by the message box.
                Thread.Sleep(1000);
                Assert.False(p.HasExited, "the updater should wait on the message 程序损坏，请卸载重装！");
                // The update dialog is never shown.
                Assert.DoesNotContain("显示升级信息界面", File.ReadAllText(log));
            }
            finally
            {
                // Killed here, as nobody closes the message box.
                if (!p.HasExited) p.Kill();
                p.WaitForExit(10000);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Stand = PlatformServer.PlatformServer;

namespace Tests
{
    /// <summary>The BLL tests share the client's static settings (login, RequestData address, update root): run them alone.</summary>
    [CollectionDefinition("bll", DisableParallelization = true)]
    public class BllCollection { }

    /// <summary>002 BLL.Common: settings, last login and my apps on the local database.</summary>
    [Collection("bll")]
    public class BllCommonTests
    {
        /// <summary>
        /// The local database is shared with other tests, so each test deletes the rows it adds.
        /// </summary>
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        [Fact]
        public void SettingsSavedAreLoadedBack()
        {
            SystemSettingBLL s = SystemSettingBLL.Instance();
            s.LoadSetting();
            bool old = s.AutoPopMsg;
            try
            {
                // The value is flipped and saved, then reset in memory before loading. Reading the
                // flipped value back therefore proves it came from storage, and finally saves the
                // original again.
                s.AutoPopMsg = !old;
                s.SaveSetting();
                s.AutoPopMsg = old;
                s.LoadSetting();
                Assert.Equal(!old, s.AutoPopMsg);
            }
            finally
            {
                s.AutoPopMsg = old;
                s.SaveSetting();
            }
        }

        [Fact]
        public void LastLoginIsTheUserSavedLast()
        {
            string u1 = "bll-u1-" + Guid.NewGuid(), u2 = "bll-u2-" + Guid.NewGuid();
            LoginBLL bll = new LoginBLL();
            try
            {
                bll.SaveLastLogin("91110000TAX1", u1, "True", "True", "pwd1", 1, 0, "org1");
                Assert.Equal(u1, bll.GetLastLoginInfo().FUserCode);
                // The second save is the later one, and GetLastLoginInfo returns it rather than
                // the first.
                bll.SaveLastLogin("91110000TAX2", u2, "False", "False", "pwd2", 1, 0, "org2");
                LastLoginInfo last = bll.GetLastLoginInfo();
                Assert.Equal(u2, last.FUserCode);
                Assert.Equal("91110000TAX2", last.FTaxpayerID);
            }
            finally
            {
                dal.ExecuteNonQuery("delete from S_LastLogin where FUserCode in (@a, @b)", new IDataParameter[] { new SQLiteParameter("@a", u1), new SQLiteParameter("@b", u2) });
            }
        }

        [Fact]
        public void MyAppListIsReadFromTheOrgsAppsJoinedWithTheirInfo()
        {
            string org = "bll-org-" + Guid.NewGuid(), app = "bll-app-" + Guid.NewGuid();
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            try
            {
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { ORGID = org };
                AppBLL.AddOrUpdateLocalOrgApp(org, app, "1.2.0", AppLocalSetupState.Succ);
                AppBLLNew.AddAppInfoToDB(new AppInfoModel() { AppID = app, NewVer = "1.2.0", AppName = "n", ShowName = "示例应用", AppSize = "3M", InstallPath = "BllApp\\a.exe" });
                // This forces a read from the database instead of a cached list. finally sets it
                // again, so later tests do not get a list cached for this org.
                AppBLLNew.NeedReGetMyAppList = true;
                List<AppInfoModel> list = AppBLLNew.GetMyAppListFromDB();
                // The org is new, so this app is its only one.
                AppInfoModel m = Assert.Single(list);
                Assert.Equal("示例应用", m.ShowName);
                Assert.Equal("1.2.0", m.LocalVer);
                Assert.Equal("Succ", m.LocalState);
                Assert.Equal("BllApp\\a.exe", m.InstallPath);
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                AppBLLNew.NeedReGetMyAppList = true;
                dal.ExecuteNonQuery("delete from T_OrgApp where OrgID=@o", new IDataParameter[] { new SQLiteParameter("@o", org) });
                dal.ExecuteNonQuery("delete from T_AppInfo where AppID=@a", new IDataParameter[] { new SQLiteParameter("@a", app) });
            }
        }
    }

    /// <summary>014 BLL: the update engine against the platform stand-in, and the app-task manager.</summary>
    [Collection("bll")]
    public class BllUpdateTests
    {
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        private static void Zip(string zipFile, Dictionary<string, string> files)
        {
            using (ZipOutputStream zos = new ZipOutputStream(File.Create(zipFile)))
            {
                foreach (var f in files)
                {
                    // Entry names are used as given, so a "/" in a key makes a subfolder in the
                    // zip.
                    zos.PutNextEntry(new ZipEntry(f.Key));
                    byte[] b = System.Text.Encoding.UTF8.GetBytes(f.Value);
                    zos.Write(b, 0, b.Length);
                    zos.CloseEntry();
                }
            }
        }

        [Fact]
        public void MainAppUpdateRollsBackFilesAndDatabaseWhenTheDatabaseStepFails()
        {
            string root = Path.Combine(Path.GetTempPath(), "bll-root-" + Guid.NewGuid());
            string marker = "bll-rollback-" + Guid.NewGuid();
            string oldRoot = UpdateBLL.AppRootPath;
            Stand server = Stand.StartOnFreePort(Path.Combine(root + "-packages"));
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "InvoiceManager.exe"), "old");
            Directory.CreateDirectory(Path.Combine(root, "DataBase"));
            File.WriteAllText(Path.Combine(root, "DataBase", "keep.db"), "db");
            // update.sql creates a table and then inserts into a table that does not exist, so the
            // database step fails partway. rollback.sql inserts the marker row, which shows the
            // rollback script ran.
            Zip(Path.Combine(server.PackageFolder, "DALMEVIA_iManager_9.7.1.zip"), new Dictionary<string, string>
            {
                ["InvoiceManager.exe"] = "new",
                ["plugins/new.dll"] = "added",
                ["update.sql"] = "create table bll_update_probe(a int); insert into NoSuchTable values(1);",
                ["rollback.sql"] = "insert into UserAction(OrgID, ClientID, Num, Flag) values('" + marker + "', 'c', 1, '0');",
            });
            try
            {
                UpdateBLL.AppRootPath = root;
                RequestDataHelper.ServerUrl = server.Url;
                // cur is passed by ref. The last entry of the list is taken and expected to be
                // 9.7.1.
                string cur = "9.7.0";
                AppServerInfoModel info = UpdateBLL.GetAppRelationUpdateInfoNew(ref cur).Last();
                Assert.Equal("9.7.1", info.productVersion);
                AppUpdateConfigModel up = new AppUpdateConfigModel() { Ver = info.productVersion, MD5 = info.md5, Url = info.url };

                // The backup must be taken before files are replaced. IsBak is saved in the config
                // that RollBackMainApp reads later.
                Assert.Equal(ResultCode.Success, UpdateBLL.BakMainApp(null).ResultCode);
                up.IsBak = true;
                UpdateBLL.SaveAppUpdateConfigInfo(up, UpdateDefine.MainAppID);
                string zip = UpdateBLL.GetAppUpdateZipFilePath(UpdateDefine.MainAppID);
                UpdateResult dl = UpdateBLL.DownLoadApp(up.Url, zip, null, null);
                Assert.True(dl.ResultCode == ResultCode.Success, dl.ExceptMsg + " " + up.Url);
                // The downloaded file must match the MD5 the server listed.
                Assert.Equal(up.MD5, Md5ToString.MD5File(zip));
                Assert.Equal(ResultCode.Success, UpdateBLL.UnZipApp(UpdateDefine.MainAppID).ResultCode);
                List<string> added = new List<string>();
                // added receives the files the update adds, such as plugins/new.dll, which the
                // rollback at the end must delete.
                Assert.Equal(ResultCode.Success, UpdateBLL.SetupMainAppUpdate(added).ResultCode);
                Assert.Equal("new", File.ReadAllText(Path.Combine(root, "InvoiceManager.exe")));
                // update.sql is not copied into the app folder.
                Assert.False(File.Exists(Path.Combine(root, "update.sql")));

                UpdateResult db = UpdateBLL.UpdateDB(UpdateDefine.MainAppID);
                Assert.Equal(ResultCode.Error, db.ResultCode);
                // The probe table is gone, so the create was undone along with the failed insert.
                Assert.Null(dal.ExecuteDataRow("select name from sqlite_master where name='bll_update_probe'"));
                Assert.Equal(ResultCode.Success, UpdateBLL.RollbackDB(UpdateDefine.MainAppID).ResultCode);
                Assert.NotNull(dal.ExecuteDataRow("select * from UserAction where OrgID=@o", new IDataParameter[] { new SQLiteParameter("@o", marker) }));

                UpdateBLL.RollBackMainApp(UpdateBLL.GetAppUpdateConfigInfo(UpdateDefine.MainAppID), added);
                Assert.Equal("old", File.ReadAllText(Path.Combine(root, "InvoiceManager.exe")));
                Assert.False(File.Exists(Path.Combine(root, "plugins", "new.dll")));
                // Rolling back the files leaves the DataBase folder as it was.
                Assert.Equal("db", File.ReadAllText(Path.Combine(root, "DataBase", "keep.db")));
                UpdateBLL.DelUpdateFolder(UpdateDefine.MainAppID);
                Assert.False(Directory.Exists(Path.Combine(root, "Update", UpdateDefine.MainAppID)));
            }
            finally
            {
                UpdateBLL.AppRootPath = oldRoot;
                // Reset so later tests do not reach the stopped server.
                RequestDataHelper.ServerUrl = null;
                // The server is stopped before its package folder is deleted.
                server.Stop();
                Directory.Delete(server.PackageFolder, true);
                dal.ExecuteNonQuery("delete from UserAction where OrgID=@o", new IDataParameter[] { new SQLiteParameter("@o", marker) });
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AppUpdateWithAWrongMd5LeavesTheAppAsItWas()
        {
            string folder = "BllApp-" + Guid.NewGuid().ToString("N");
            // The app folder sits beside the main app's folder, where installs are unpacked.
            string appDir = Path.Combine(new DirectoryInfo(PathModel.MainPath()).Parent.FullName, folder);
            Stand server = Stand.StartOnFreePort(Path.Combine(Path.GetTempPath(), "bll-packages-" + Guid.NewGuid()));
            string pkg = Path.Combine(server.PackageFolder, "bll_app_1.0.1.zip");
            Directory.CreateDirectory(appDir);
            File.WriteAllText(Path.Combine(appDir, "bllprobe.exe"), "v1");
            // The entry path starts with the app folder's name, so unpacking replaces the file in
            // appDir.
            Zip(pkg, new Dictionary<string, string> { [folder + "/bllprobe.exe"] = "v2" });
            try
            {
                string url = server.Url + "packages/bll_app_1.0.1.zip";
                // The first call passes an MD5 other than the package's. It is expected to fail
                // and leave v1 in place, and the second call with the real MD5 installs v2.
                UpdateResult r = UpdateBLL.UpdateApp("bll_app", "1.0.1", folder + "\\bllprobe.exe", url, "00000000000000000000000000000000", null);
                Assert.Equal(ResultCode.Error, r.ResultCode);
                Assert.Equal("v1", File.ReadAllText(Path.Combine(appDir, "bllprobe.exe")));

                r = UpdateBLL.UpdateApp("bll_app", "1.0.1", folder + "\\bllprobe.exe", url, Md5ToString.MD5File(pkg), null);
                Assert.Equal(ResultCode.Success, r.ResultCode);
                Assert.Equal("v2", File.ReadAllText(Path.Combine(appDir, "bllprobe.exe")));
                // Rolling back after a successful update brings v1 back.
                UpdateBLL.UpdateAppRollback("bll_app", folder + "\\bllprobe.exe");
                Assert.Equal("v1", File.ReadAllText(Path.Combine(appDir, "bllprobe.exe")));
            }
            finally
            {
                UpdateBLL.DelUpdateFolder("bll_app");
                server.Stop();
                Directory.Delete(server.PackageFolder, true);
                Directory.Delete(appDir, true);
            }
        }

        [Fact]
        public void UninstallTaskReportsItsStateAndRefusesASecondTask()
        {
            string org = "bll-org-" + Guid.NewGuid(), app = "bll-app-" + Guid.NewGuid();
            string folder = "BllApp-" + Guid.NewGuid().ToString("N");
            string appDir = Path.Combine(new DirectoryInfo(PathModel.MainPath()).Parent.FullName, folder);
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            Directory.CreateDirectory(appDir);
            File.WriteAllText(Path.Combine(appDir, "bllprobe.exe"), "x");
            try
            {
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { ORGID = org };
                AppBLL.AddOrUpdateLocalOrgApp(org, app, "1.0", AppLocalSetupState.Succ);
                AppBLLNew.AddAppInfoToDB(new AppInfoModel() { AppID = app, NewVer = "1.0", AppSize = "1M", InstallPath = folder + "\\bllprobe.exe" });

                List<AppTaskState> seen = new List<AppTaskState>();
                AppTaskResult refused = null;
                bool ok = false;
                // Any failure ends the test through the failure callback. During the first
                // progress report, an update of the same app is started and must be refused while
                // the uninstall runs.
                AppTaskManager.Instance.AppUnSetup(app, "1.0", () => true, () => ok = true, res => Assert.True(false, res.ExceptMsg),
                    (msg, max, cur) =>
                    {
                        AppTaskStateInfo st = AppTaskManager.Instance.GetAppTaskState(app);
                        seen.Add(st.TaskState);
                        Assert.Equal(cur, st.CurValue);
                        if (refused == null)
                        {
                            AppTaskManager.Instance.AppUpdate(app, null, () => { }, res => refused = res, null);
                        }
                    });
                Assert.True(ok);
                Assert.NotEmpty(seen);
                Assert.All(seen, s => Assert.Equal(AppTaskState.UnSetuping, s));
                Assert.Equal(AppTaskResultCode.AppTasking, refused.ResultCode);
                // The task state is gone once the uninstall has finished.
                Assert.Null(AppTaskManager.Instance.GetAppTaskState(app));
                Assert.False(Directory.Exists(appDir));
                Assert.Null(dal.ExecuteDataRow("select * from T_OrgApp where OrgID=@o", new IDataParameter[] { new SQLiteParameter("@o", org) }));
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                dal.ExecuteNonQuery("delete from T_OrgApp where OrgID=@o", new IDataParameter[] { new SQLiteParameter("@o", org) });
                dal.ExecuteNonQuery("delete from T_AppInfo where AppID=@a", new IDataParameter[] { new SQLiteParameter("@a", app) });
                if (Directory.Exists(appDir)) Directory.Delete(appDir, true);
            }
        }

        [Fact]
        public void ClosingAnAppLeavesAProcessWhoseNameIsOnlyPartOfTheAppsExeName()
        {
            // A copy of sleep that this test starts, named so that its name, and no other process's, is part of "qzjvkqj.exe".
            string dir = Path.Combine(Path.GetTempPath(), "bll-close-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A copy of /bin/sleep is used, so this test needs a system that has that file.
            File.Copy("/bin/sleep", Path.Combine(dir, "qzjvkq"));
            Process own = Process.Start(new ProcessStartInfo(Path.Combine(dir, "qzjvkq"), "60") { UseShellExecute = false });
            try
            {
                // The copy's process name must be visible before the check below it is meaningful.
                UpdateAppTests.WaitFor(() => Process.GetProcessById(own.Id).ProcessName == "qzjvkq", "the copy of sleep to run");
                // No other process's name is part of "qzjvkqj.exe", so only the test's own process
                // can be affected by the close.
                Assert.DoesNotContain(Process.GetProcesses(), p => p.Id != own.Id && "qzjvkqj.exe".Contains(p.ProcessName));

                // "qzjvkq" is only part of the app's exe name "qzjvkqj.exe", and that process must
                // survive the close.
                AppOpenClose.CloseApp("bll-app-" + Guid.NewGuid(), "BllApp\\qzjvkqj.exe");

                Assert.False(own.HasExited, "closing the app killed another process");
            }
            finally
            {
                if (!own.HasExited) own.Kill();
                // The process is waited on, up to 10 seconds, before its folder is deleted.
                own.WaitForExit(10000);
                Directory.Delete(dir, true);
            }
        }
    }
}

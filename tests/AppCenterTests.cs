/*
 * Drives the app centre's install, update, open and ranking paths through AppBLL, AppBLLNew,
 * UpdateBLL and AppTaskManager, against the configured PlatformServer and the local SQLite
 * database. AddPackage writes a zipped app and its JSON description into the server's package
 * folder. FromStore and Setup then take an app from the store list to an installed, recorded app.
 * The tests check the result through Query on T_OrgApp, T_AppInfo and T_OrgAppAuthorize, and
 * through the unpacked readme.txt, and then delete the unpacked folder. Every test uses a fresh
 * random app id, and xUnit builds a new instance per test, so each test also gets its own org.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DALMEVIA.VALMENO.BLL;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Framework;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 011 app centre: what its list items do (install from the store, update, the ranking and recent-use
    /// lists; uninstall is BllUpdateTests'), through the BLL and AppTaskManager as the items call them, against the
    /// local database and the platform stand-in.
    /// </summary>
    public class AppCenterTests
    {
        /// <summary>
        /// Every test in the class shares this one server object.
        /// </summary>
        static PlatformServer.PlatformServer Server
        {
            get { return ConfiguredPlatformServer.Instance; }
        }

        /// <summary>
        /// Eight hex characters of a new GUID, for example "org-1a2b3c4d", so the OrgID-filtered
        /// queries only see this test's rows.
        /// </summary>
        readonly string org = "org-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public AppCenterTests()
        {
            // USER_ID is built from org, which is why the start parameter checked later reads
            // "user-org-1a2b3c4d org-1a2b3c4d" for that example org.
            UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo { ORGID = org, USER_ID = "user-" + org };
            RequestDataHelper.ServerUrl = Server.Url;
            // The main app's own record, whose version CheckAppNeedPlatVerNew compares with.
            if (Query("select AppVer from T_OrgApp where AppID='DALMEVIA_iManager'").Rows.Count == 0)
            {
                // The select has no OrgID filter, so the row is inserted only once in the
                // database, under whichever org ran first. Its version 1.5.0 sits above the
                // packages' default 1.0.0 and below the 99.0.0 of the refused app.
                GlobalManager.instance.GetLocalDAL().ExecuteNonQuery("insert into T_OrgApp(OrgID,AppID,AppVer,LocalState) values(@o,'DALMEVIA_iManager','1.5.0','Succ')",
                    new IDataParameter[] { new SQLiteParameter("@o", org) });
            }
        }

        static DataTable Query(string sql, params object[] values)
        {
            // Values are named by position, so the first is @p0 and the second @p1, as in
            // "OrgID=@p0 and AppID=@p1".
            IDataParameter[] ps = values.Select((v, i) => (IDataParameter)new SQLiteParameter("@p" + i, v)).ToArray();
            // Only the first table of the query's result set is returned.
            return GlobalManager.instance.GetLocalDAL().Query(sql, ps).Tables[0];
        }

        /// <summary>A package "&lt;appid&gt;_&lt;version&gt;.zip" in the stand-in's folder: folder appid with readme.txt.</summary>
        static string AddPackage(string appid, string version, string readme, string platformVersion = "1.0.0")
        {
            // The app folder sits inside a temporary work folder, so the zip's entries start with
            // "<appid>/readme.txt".
            string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(work, appid));
            File.WriteAllText(Path.Combine(work, appid, "readme.txt"), readme);
            // The name joins app id and version, for example APP1A2B3C4D_1.1.0.zip, so both
            // versions of one app sit side by side.
            string zip = Path.Combine(Server.PackageFolder, appid + "_" + version + ".zip");
            // FastZip recurses (true) with no file filter (null), zipping the whole work folder.
            new FastZip().CreateZip(zip, work, true, null);
            // The description file is the zip path plus ".json". Its install path
            // "<appid>\<appid>.exe" is the value the opening test expects back in
            // productInstallPath.
            File.WriteAllText(zip + ".json", JsonConvert.SerializeObject(new { productInstallPath = appid + "\\" + appid + ".exe", platformVersion, productShowName = "应用" + appid }));
            // Only the work folder goes. The returned zip path lets tests overwrite the package
            // afterwards.
            Directory.Delete(work, true);
            return zip;
        }

        static string NewAppId()
        {
            // For example "APP1A2B3C4D". No package, row or action count from another test or run
            // shares it.
            return "APP" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        static string InstalledFile(string appid)
        {
            // Apps are unpacked into a folder named after the app id, beside the folder of
            // PathModel.MainPath().
            return Path.Combine(new DirectoryInfo(PathModel.MainPath()).Parent.FullName, appid, "readme.txt");
        }

        static AppInfoModel FromStore(string appid)
        {
            // The flag is set before the web read, so the list that follows includes the package
            // added just before. The model is then read from memory by app id.
            AppBLLNew.NeedReGetAppStore = true;
            AppBLLNew.GetAppStoreInfoFromWeb();
            return AppBLLNew.GetAppStoreInfoFromMemory(appid);
        }

        /// <summary>AppStoreListItem.Setup: checks, authorization, then AppTaskManager.AppSetup; the app is recorded on success.</summary>
        static AppTaskResult Setup(AppInfoModel model)
        {
            string msg;
            // Each check passes its message to the assert, so a failure shows why it refused.
            Assert.True(UpdateBLL.CheckHardDiskFreeSpace(out msg), msg);
            Assert.True(AppBLL.CheckAppNeedPlatVerNew(model.AppNeedPlatformMinVer, out msg), msg);
            // This call gives the T_OrgAppAuthorize row that InstallFromTheStoreRecordsTheApp
            // counts.
            AppBLLNew.AppAuthorizeSync(model.AppID, model.NewVer);
            AppTaskResult failed = null;
            // On success the callback records the app in the database. On failure the result is
            // kept and returned, so null means installed. The caller reads it right after AppSetup
            // returns, so the tests count on the callbacks having run by then.
            AppTaskManager.Instance.AppSetup(model.AppID, null, localPath => AppBLLNew.AddAppInfoToDB(model), r => failed = r, null);
            return failed;
        }

        [Fact]
        public void InstallFromTheStoreRecordsTheApp()
        {
            string appid = NewAppId();
            AddPackage(appid, "1.0.0", "v1");

            Assert.Null(Setup(FromStore(appid)));

            // Rows[0] must exist, so a missing record fails here.
            Assert.Equal("1.0.0", Query("select AppVer from T_OrgApp where OrgID=@p0 and AppID=@p1", org, appid).Rows[0][0]);
            Assert.Equal(1, Query("select * from T_AppInfo where AppID=@p0", appid).Rows.Count);
            Assert.Equal(1, Query("select * from T_OrgAppAuthorize where OrgID=@p0 and AppID=@p1", org, appid).Rows.Count);
            Assert.Equal("v1", File.ReadAllText(InstalledFile(appid)));
            Directory.Delete(Path.GetDirectoryName(InstalledFile(appid)), true);
        }

        [Fact]
        public void APackageThatIsNotTheListedOneIsNotInstalled()
        {
            string appid = NewAppId();
            string zip = AddPackage(appid, "1.0.0", "v1");
            AppInfoModel model = FromStore(appid);
            // The store model was read before this write, so what the list describes no longer
            // matches the file on disk.
            File.WriteAllText(zip, "something else");

            AppTaskResult failed = Setup(model);

            // Besides the failure result, nothing may be recorded or unpacked.
            Assert.NotNull(failed);
            Assert.Equal(0, Query("select * from T_OrgApp where OrgID=@p0 and AppID=@p1", org, appid).Rows.Count);
            Assert.False(File.Exists(InstalledFile(appid)));
        }

        [Fact]
        public void AnAppNeedingANewerPlatformIsRefused()
        {
            string appid = NewAppId();
            // A minimum platform of 99.0.0 is above the 1.5.0 recorded for DALMEVIA_iManager.
            AddPackage(appid, "1.0.0", "v1", "99.0.0");

            string msg;
            Assert.False(AppBLL.CheckAppNeedPlatVerNew(FromStore(appid).AppNeedPlatformMinVer, out msg));
            // A refusal must also carry a message for the user.
            Assert.False(string.IsNullOrEmpty(msg));
        }

        [Fact]
        public void UpdateInstallsTheNewerVersion()
        {
            string appid = NewAppId();
            AddPackage(appid, "1.0.0", "v1");
            Assert.Null(Setup(FromStore(appid)));
            // The newer package is added only after 1.0.0 is installed, so it appears as an
            // update.
            AddPackage(appid, "1.1.0", "v2");

            // Update info is reloaded so that AppUpdate finds 1.1.0.
            AppBLLNew.GetAppUpdateInfoFromWeb();
            AppTaskResult failed = null;
            // The first delegate answers true whenever AppUpdate calls it. failed stays null
            // unless the failure callback runs.
            AppTaskManager.Instance.AppUpdate(appid, () => true, null, r => failed = r, null);

            Assert.Null(failed);
            Assert.Equal("1.1.0", Query("select AppVer from T_OrgApp where OrgID=@p0 and AppID=@p1", org, appid).Rows[0][0]);
            Assert.Equal("v2", File.ReadAllText(InstalledFile(appid)));
            Directory.Delete(Path.GetDirectoryName(InstalledFile(appid)), true);
        }

        [Fact]
        public void AnUpdatePackageThatIsNotAZipFailsAndKeepsTheInstalledVersion()
        {
            string appid = NewAppId();
            AddPackage(appid, "1.0.0", "v1");
            Assert.Null(Setup(FromStore(appid)));
            // Damaged before it is listed: the listed MD5 is the damaged file's, so only unpacking fails.
            File.WriteAllText(AddPackage(appid, "1.1.0", "v2"), "not a zip");

            AppBLLNew.GetAppUpdateInfoFromWeb();
            AppTaskResult failed = null;
            AppTaskManager.Instance.AppUpdate(appid, () => true, null, r => failed = r, null);

            Assert.NotNull(failed);
            // The failed update leaves both the recorded version and the unpacked file at 1.0.0.
            Assert.Equal("1.0.0", Query("select AppVer from T_OrgApp where OrgID=@p0 and AppID=@p1", org, appid).Rows[0][0]);
            Assert.Equal("v1", File.ReadAllText(InstalledFile(appid)));
            Directory.Delete(Path.GetDirectoryName(InstalledFile(appid)), true);
        }

        [Fact]
        public void OpeningAnInstalledAppGivesItsRoleAndStartParametersAndOneTrial()
        {
            string appid = NewAppId();
            AddPackage(appid, "1.0.0", "v1");
            Assert.Null(Setup(FromStore(appid)));
            AddPackage(appid, "1.1.0", "v2");
            NetRequestHelper.getJWT();

            // AppOpenClose.OpenAppFullNew: the role, offering the newer version; untried and unpaid, AppOpenForm
            // offers the trial and no start.
            string msg;
            AppServerInfoModel role = AppBLL.GetOpenAppRole(appid, out msg);
            // The fields are compared as one array in this order: upgrade offered, offered
            // version, install path, advent reminder, trial allowed, start allowed, paid.
            Assert.Equal(new[] { "1", "1.1.0", appid + "\\" + appid + ".exe", "1", "1", "0", "0" },
                new[] { role.productUpgrade, role.productVersion, role.productInstallPath, role.isAdventRemind, role.isTry, role.isStartSoftware, role.isPay });
            // The in-memory update info also holds the newer version.
            Assert.Equal("1.1.0", AppBLLNew.GetAppUpdateInfo_Memory(appid).clientVersion);

            // BeginRunApp's GetStartParameter for the installed version: the old parameter form.
            AppStartParameterModel start = AppBLL.GetAppStartParameter(appid, "1.0.0", out msg);
            Assert.Equal("SUCCESS", start.type);
            // The parameter is USER_ID and ORGID from the constructor, separated by one space.
            Assert.Equal(new[] { "0", "0", "user-" + org + " " + org }, new[] { start.data.isNewVersion, start.data.isTaxDisc, start.data.parameter });

            // AppOpenForm's trial: one for the company; a second is refused with the server's message.
            Assert.Equal("00000000", AppBLL.AppTry(appid).returnState.returnCode);
            tiripPackage again = AppBLL.AppTry(appid);
            Assert.NotEqual("00000000", again.returnState.returnCode);
            Assert.False(string.IsNullOrEmpty(again.returnState.returnMessage));
            // The trial changed the power: the role is read anew; the app starts, with no trial left.
            AppBLLNew.RemoveAppOpenRoleFromCache(appid);
            role = AppBLL.GetOpenAppRole(appid, out msg);
            // After the trial, isTry falls to "0" and isStartSoftware rises to "1".
            Assert.Equal(new[] { "0", "1" }, new[] { role.isTry, role.isStartSoftware });
            Directory.Delete(Path.GetDirectoryName(InstalledFile(appid)), true);
        }

        [Fact]
        public void RankingAndRecentUseLists()
        {
            string used = NewAppId(), other = NewAppId();
            AddPackage(used, "1.0.0", "v1");
            AddPackage(other, "1.0.0", "v1");
            Assert.Null(Setup(FromStore(used)));
            // other is only recommended and never installed, so its download count stays 0.
            Server.RecommendedProducts.Add(other);

            AppDownloadRankingModel downloads = AppRankingBLL.GetAppDownloadRankingInfo();
            // First throws when the app is absent, so this line also checks that the installed app
            // is listed.
            Assert.Equal(used, downloads.list.First(i => i.product.productId == used).product.productId);
            // Installing counts as at least one download.
            Assert.True(downloads.list.First(i => i.product.productId == used).downloadCount >= 1);
            Assert.True(downloads.list.First(i => i.product.productId == other).downloadCount == 0);
            Assert.Contains(other, AppRankingBLL.GetAppRecommendRankingInfo().list.Select(i => i.product.productId));

            // AppOpenClose counts each opening of an app (AppRecentUseBLL, which orders these counts for the
            // recent-use list, names MessageBoxHelper, whose WPF types Mono can't load).
            AppBLL.UpdateUserActionToLocalDB(other, 1);
            // used is counted twice and other once. Both ids are new, so the counts start from
            // none.
            AppBLL.UpdateUserActionToLocalDB(used, 1);
            AppBLL.UpdateUserActionToLocalDB(used, 1);
            // ToDictionary throws on a repeated ClientID, so this also requires one row per app.
            var counts = AppBLL.GetUserActionFromLocalDB(1).ToDictionary(r => r.ClientID, r => r.Num);
            Assert.Equal(2, counts[used]);
            Assert.Equal(1, counts[other]);
            Directory.Delete(Path.GetDirectoryName(InstalledFile(used)), true);
        }
    }
}

/*
 * Tests the local caches the main app fills from the platform server.
 * DataCacheBLL.StartTask_BeforeLogin syncs areas and tax offices into T_Area and T_Group,
 * AppBLLNew.AppDataInit rebuilds the company's app list after the logged-in ORGID changes, and
 * MainPageBLL stores the FAQ per area code. Each test makes its keys unique with a GUID fragment
 * and seeds the server (areas, groups, problems, package zips or JSON files in PackageFolder) or
 * the local database. It then polls with UpdateAppTests.WaitFor, because the syncs finish in the
 * background. Shared statics are saved and restored, and the rows written are deleted in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using Xunit;
using Stand = PlatformServer.PlatformServer;

namespace Tests
{
    /// <summary>What the main app caches at start (DataCacheBLL), after a login or company switch (AppBLLNew.AppDataInit)
    /// and on 016's main page (the FAQ), against the platform stand-in and the local database. The ads (AdBLL.GetAd,
    /// AddAdInfo, GetLocalAd) have no test: AdBLL holds WPF fields, so Mono can't load the class.</summary>
    [Collection("bll")]
    public class StartupCacheTests
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets this DAL afresh; it seeds rows
        /// directly in one test and deletes the rows the BLL calls wrote in all of them.
        /// </summary>
        private readonly IDAL dal = GlobalManager.instance.GetLocalDAL();

        [Fact]
        public void StartUpCachesTheAreasAndTaxOfficesTheCompanyFormsList()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            // The eight-character GUID prefix keeps codes distinct between runs and from existing
            // rows, and the letter in front tells the four apart, e.g. "P3fa85f64" for the
            // province.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8), province = "P" + id, city = "C" + id, office = "G" + id, branch = "B" + id;
            try
            {
                NetRequestHelper.getJWT();
                // The root code "000000" makes this a province, the city hangs under it, the
                // office's parent is the root office code with the city as its area, and the
                // branch's parent is the office.
                server.AddArea(province, "省" + id, "000000");
                server.AddArea(city, "市" + id, province);
                server.AddGroup(office, "省税务局" + id, "00000000000", city);
                server.AddGroup(branch, "市税务局" + id, office, city);

                // Only starts the sync; the rows are not there yet when it returns, hence the
                // polling below.
                DataCacheBLL.StartTask_BeforeLogin();

                // 005 EnterpriseDetails / 007 EnterpriseReg: provinces, a province's cities, a city's offices, an office's branches.
                UpdateAppTests.WaitFor(() => CommonBLL.GetAreaInfo(province).List.Any(a => a.areaCode == city) && CommonBLL.GetProvince(office, "").List.Any(g => g.groupId == branch), "the areas and tax offices");
                // With an empty code GetAreaInfo lists the top level, where the new province must
                // appear with its name.
                Assert.Contains(CommonBLL.GetAreaInfo("").List, a => a.areaCode == province && a.areaName == "省" + id);
                // Exactly one name: the branch shares the city but has the office as parent, so a
                // city's list holds only its top offices.
                Assert.Equal(new[] { "省税务局" + id }, CommonBLL.GetProvince("", city).List.Select(g => g.groupName));
            }
            finally
            {
                // Both deletes run even when an assertion failed, so no test's codes are left in
                // the shared database.
                dal.ExecuteNonQuery("delete from T_Area where AreaCode in (@p,@c)", PluginsTests.SqlParams("@p", province, "@c", city));
                dal.ExecuteNonQuery("delete from T_Group where GroupID in (@o,@b)", PluginsTests.SqlParams("@o", office, "@b", branch));
            }
        }

        [Fact]
        public void AnAreaAndTaxOfficeDeletedHereWhileInvalidAreCachedAgainWhenTheServerEnablesThem()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            // synced marks the local rows that fix the time of the last sync; area and office are
            // the codes the server enables again.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8), area = "R" + id, office = "H" + id, synced = "S" + id;
            // The sync reads the changed records from these two JSON files in the server's package
            // folder.
            string areas = Path.Combine(server.PackageFolder, "areas.json"), groups = Path.Combine(server.PackageFolder, "groups.json");
            try
            {
                NetRequestHelper.getJWT();
                // Both were cached before the last sync (in 2021), then marked invalid there and deleted here.
                dal.ExecuteNonQuery("insert into T_Area(AreaCode,UpdateTime) values(@s,'2021-01-01 00:00:00')", PluginsTests.SqlParams("@s", synced));
                dal.ExecuteNonQuery("insert into T_Group(GroupID,UpdateTime) values(@s,'2021-01-01 00:00:00')", PluginsTests.SqlParams("@s", synced));
                // Enabled again now; created in 2020.
                string now = DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss");
                // The JSON uses the server's field names; parent "000000" makes the area a
                // province, so the empty-code area list and the area's office list show both once
                // inserted.
                File.WriteAllText(areas, Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new { areaCode = area, areaName = "区" + id, areaSuperCode = "000000", createTime = "2020-01-01 00:00:00", updateTime = now } }));
                File.WriteAllText(groups, Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new { groupId = office, groupName = "局" + id, groupParent = "00000000000", areaCode = area, createTime = "2020-01-01 00:00:00", updateTime = now } }));

                DataCacheBLL.StartTask_BeforeLogin();

                // Passes only when the sync has written both records into the local tables again.
                UpdateAppTests.WaitFor(() => CommonBLL.GetAreaInfo("").List.Any(a => a.areaCode == area) && CommonBLL.GetProvince("", area).List.Any(g => g.groupId == office), "the area and tax office back");
            }
            finally
            {
                // The files go first so no later sync in another test brings these records back.
                File.Delete(areas);
                File.Delete(groups);
                dal.ExecuteNonQuery("delete from T_Area where AreaCode in (@a,@s)", PluginsTests.SqlParams("@a", area, "@s", synced));
                dal.ExecuteNonQuery("delete from T_Group where GroupID in (@o,@s)", PluginsTests.SqlParams("@o", office, "@s", synced));
            }
        }

        [Fact]
        public void AfterASwitchTheListIsTheNewCompanysAppsWithTheirUpdatesAndTheAppsItHasElsewhere()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            string id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            // before is the company shown first, org the one switched to; old is installed only
            // for before, app locally for org, elsewhere only registered for org on the server.
            string before = "sc-org-b-" + id, org = "sc-org-" + id, old = "SCY" + id, app = "SCX" + id, elsewhere = "SCZ" + id;
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            // app has packages 1.0.0 and 1.1.0, so an update exists; elsewhere only has its
            // installed 1.0.0. The zip content is just its path text.
            List<string> packages = new[] { app + "_1.0.0.zip", app + "_1.1.0.zip", elsewhere + "_1.0.0.zip" }.Select(f => Path.Combine(server.PackageFolder, f)).ToList();
            try
            {
                // Points the app requests at the test server; reset to null in finally.
                RequestDataHelper.ServerUrl = server.Url;
                foreach (string zip in packages) File.WriteAllText(zip, zip);
                // Each app needs both a T_OrgApp row tying it to a company with its version and
                // Succ state, and a T_AppInfo row with its names.
                AppBLL.AddOrUpdateLocalOrgApp(before, old, "1.0", AppLocalSetupState.Succ);
                AppBLLNew.AddAppInfoToDB(new AppInfoModel() { AppID = old, NewVer = "1.0", AppName = old, ShowName = old, AppSize = "1M", isEnable = "1" });
                AppBLL.AddOrUpdateLocalOrgApp(org, app, "1.0.0", AppLocalSetupState.Succ);
                AppBLLNew.AddAppInfoToDB(new AppInfoModel() { AppID = app, NewVer = "1.0.0", AppName = app, ShowName = app, AppSize = "1M", isEnable = "1" });
                // The company has another app, installed on another machine.
                AppBLL.UploadOrgidAppToServer(elsewhere, elsewhere, elsewhere, "1.0.0", org);

                // The previous company's list is what the tiles showed.
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { ORGID = before, USER_ID = "sc-user-" + id };
                // Makes the next read build the list anew for ORGID before; the assert after
                // AppDataInit shows that call makes it read again for the new ORGID.
                AppBLLNew.NeedReGetMyAppList = true;
                Assert.Equal(new[] { old }, AppBLLNew.GetMyAppListFromDB().Select(a => a.AppID));

                // EnterpriseList's switch (or a login) ends in MainWindow.SuccessLogin.
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { ORGID = org, USER_ID = "sc-user-" + id };
                // Returns with the local list already switched to org; the update check and server
                // sync finish afterwards.
                AppBLLNew.AppDataInit();
                Assert.Equal(new[] { app }, AppBLLNew.GetMyAppListFromDB().Select(a => a.AppID));

                // In the background: the update info, then the company's apps from the server and their authorization.
                UpdateAppTests.WaitFor(() => AppBLLNew.GetAppUpdateInfo_Memory(app) != null && AppBLLNew.GetAppAuthorizeFromDB(elsewhere) != null, "the update info and the authorization");
                // 1.1.0 is the highest of app's packages on the server.
                Assert.Equal("1.1.0", AppBLLNew.GetAppUpdateInfo_Memory(app).clientVersion);
                List<AppInfoModel> list = AppBLLNew.GetMyAppListFromDB();
                // Sorted ordinally because the list's order is not what is tested; elsewhere
                // appears only after the server sync.
                Assert.Equal(new[] { app, elsewhere }, list.Select(a => a.AppID).OrderBy(a => a, StringComparer.Ordinal));
                // An app with a newer package shows the latest version, one without shows its
                // current version.
                Assert.Equal("最新版本：1.1.0", list.Single(a => a.AppID == app).ShowVer);
                Assert.Equal("当前版本：1.0.0", list.Single(a => a.AppID == elsewhere).ShowVer);
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                RequestDataHelper.ServerUrl = null;
                // Left set so a later test reads its own company's list instead of this one.
                AppBLLNew.NeedReGetMyAppList = true;
                foreach (string zip in packages) File.Delete(zip);
                dal.ExecuteNonQuery("delete from T_OrgApp where OrgID in (@b,@o)", PluginsTests.SqlParams("@b", before, "@o", org));
                // These authorization rows are written by the background sync after AppDataInit.
                dal.ExecuteNonQuery("delete from T_OrgAppAuthorize where OrgID=@o", PluginsTests.SqlParams("@o", org));
                dal.ExecuteNonQuery("delete from T_AppInfo where AppID in (@y,@x,@z)", PluginsTests.SqlParams("@y", old, "@x", app, "@z", elsewhere));
            }
        }

        [Fact]
        public void AnUninstalledAppStaysOutOfTheNextLoginsList()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            string id = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            string org = "sc-org-u-" + id, kept = "SCK" + id, removed = "SCR" + id;
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            string zip = Path.Combine(server.PackageFolder, kept + "_1.0.0.zip");
            try
            {
                RequestDataHelper.ServerUrl = server.Url;
                File.WriteAllText(zip, zip);
                // Both apps are registered for org on the server, but only kept has a package
                // file.
                AppBLL.UploadOrgidAppToServer(kept, kept, kept, "1.0.0", org);
                AppBLL.UploadOrgidAppToServer(removed, removed, removed, "1.0.0", org);
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { ORGID = org, USER_ID = "sc-user-" + id };

                // AppUnInstallBLL.UnInstallApp tells the server, then the next login syncs the company's apps.
                AppBLL.DelOrgIDAppFromServer(removed);
                // The uninstall has already reached the server, so this sync must not bring
                // removed back.
                AppBLLNew.AppDataInit();
                // kept's authorization row is the sign that the sync finished.
                UpdateAppTests.WaitFor(() => AppBLLNew.GetAppAuthorizeFromDB(kept) != null, "the company's apps and their authorization");
                // Exactly kept: removed, registered earlier, stays out of the list.
                Assert.Equal(new[] { kept }, AppBLLNew.GetMyAppListFromDB().Select(a => a.AppID));
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                RequestDataHelper.ServerUrl = null;
                AppBLLNew.NeedReGetMyAppList = true;
                // The uninstall state needs no cleanup on the server beyond the package file;
                // local rows go below.
                File.Delete(zip);
                dal.ExecuteNonQuery("delete from T_OrgApp where OrgID=@o", PluginsTests.SqlParams("@o", org));
                dal.ExecuteNonQuery("delete from T_OrgAppAuthorize where OrgID=@o", PluginsTests.SqlParams("@o", org));
                dal.ExecuteNonQuery("delete from T_AppInfo where AppID in (@k,@r)", PluginsTests.SqlParams("@k", kept, "@r", removed));
            }
        }

        [Fact]
        public void TheFaqOfTheUsersAreaIsCachedOnceAndRead()
        {
            Stand server = ConfiguredPlatformServer.Instance;
            // The full GUID keeps the cached rows of this area apart from any other test's.
            string area = "sc-area-" + Guid.NewGuid();
            LoginSuccessInfo oldLogin = UserAndSoftInfo.loginReturnInfo;
            string oldOrg = UserAndSoftInfo.orgID;
            try
            {
                server.AddProblem(area, "如何开票", "开票的步骤", 5);
                server.AddProblem(area, "如何作废", "作废的步骤", 9);
                // A problem of another area that must not end up in this area's cache.
                server.AddProblem("sc-other-" + area, "别处", "别处的问题", 99);
                // The read below takes no area; the test sets the login's AREACODE and clears
                // orgID before it.
                UserAndSoftInfo.loginReturnInfo = new LoginSuccessInfo() { AREACODE = area };
                UserAndSoftInfo.orgID = null;

                // CommonProblemView fills the cache on each load of the main page.
                MainPageBLL.AddLocalCommonProblemInfo(area);
                // A second fill, as on a second load of the page, must not add the rows again.
                MainPageBLL.AddLocalCommonProblemInfo(area);

                List<Problem> list = MainPageBLL.GetLocalCommonProblemInfo();
                // Exactly the two titles: no duplicates from the double fill and nothing from the
                // other area.
                Assert.Equal(new[] { "如何作废", "如何开票" }, list.Select(p => p.Title).OrderBy(t => t, StringComparer.Ordinal));
                // The click count is taken from the server, 9 for this problem.
                Assert.Equal(9, list.Single(p => p.Title == "如何作废").ClickAmount);
            }
            finally
            {
                UserAndSoftInfo.loginReturnInfo = oldLogin;
                UserAndSoftInfo.orgID = oldOrg;
                // Only this area's rows are deleted.
                dal.ExecuteNonQuery("delete from CommonProblem where AreaCode=@a", PluginsTests.SqlParams("@a", area));
            }
        }
    }
}

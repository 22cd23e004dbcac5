/*
 * Keeps the current organisation's app data in static memory lists, built from the local tables
 * T_OrgApp, T_AppInfo and T_OrgAppAuthorize and refreshed from a remote service through
 * RequestDataHelper. After login, AppDataInit clears every cache and rebuilds the my-app list at
 * once. It then starts two background delegates: one calls
 * AppBLL.UploadOrgidMainAppAndUpdateAppToServerNew, the other fetches update info and, once done,
 * runs AppDataSync to insert, update and replace local rows. The fetch and the sync steps set
 * NeedReGetMyAppList so the next GetMyAppListFromDB reloads from the database;
 * GetAppStoreInfoFromWeb is gated by NeedReGetAppStore. Most queries read the org from
 * UserAndSoftInfo.loginReturnInfo, and each value placed in SQL text passes through SqlValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DALMEVIA.VALMENO.BLL.Model;
using System.Threading;
using System.Collections;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// Holds the static in-memory caches and the server sync for the current organisation's apps.
    /// The lists below are read and written both by callers and by the thread-pool work started in
    /// AppDataInit; within this class only access to MyAppUpdateInfoList is taken under a lock.
    /// </summary>
    public class AppBLLNew
    {
        //保存缓存我的应用完整信息数据
        private static List<AppInfoModel> _myAppFullInfoList = new List<AppInfoModel>();
        //保存缓存我的应用授权信息数据
        private static List<AppAuthorizeModel> _myAppAuthorizeList = new List<AppAuthorizeModel>();
        //保存缓存我的应用升级信息数据
        public static List<AppUpdateInfoModel> MyAppUpdateInfoList = new List<AppUpdateInfoModel>();
        /// <summary>
        /// Guards every read and write of MyAppUpdateInfoList made inside this class, including the
        /// lookups in LoadMyAppFullInfo_DB2Memory and the merge done on the background thread in
        /// GetAppUpdateInfoFromWeb.
        /// </summary>
        private static readonly object _updateInfoLock = new object();
        //保存缓存应用市场信息
        public static List<AppInfoModel> AppStoreInfoList = new List<AppInfoModel>();

        //保存缓存打开应用参数
        private static Dictionary<string, AppServerInfoModel> AppOpenRoleCache = new Dictionary<string, AppServerInfoModel>();
        //应用商店启用
        public static bool NeedReGetAppStore = true;
        //我的列表启用
        public static bool NeedReGetMyAppList = true;

        /// <summary>
        /// Turns a value into text for a quoted SQL literal: null becomes "", and otherwise each
        /// single quote is doubled, so "it's" becomes "it''s" and the statement's quoting stays
        /// balanced.
        /// </summary>
        private static string SqlValue(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Entry point after login. It resets both refresh flags, empties all caches and loads the
        /// my-app list synchronously, so callers get a list right away. The server work runs later
        /// on thread-pool delegates. Calling it again while earlier delegates are still running
        /// starts a second round of the same work.
        /// </summary>
        public static void AppDataInit()
        {
            // Only the log text depends on the org check; the method goes on either way, and the
            // later loads and syncs return early when there is no org.
            if(UserAndSoftInfo.loginReturnInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                DataLog.WriteLog(string.Format("**********登录成功，数据初始化，OrgID={0}**********", "NULL"));
            }
            else
            {
                DataLog.WriteLog(string.Format("**********登录成功，数据初始化，OrgID={0}**********", UserAndSoftInfo.loginReturnInfo.ORGID));
            }

            // Both flags are forced on so the first GetMyAppListFromDB and GetAppStoreInfoFromWeb
            // after login rebuild their data instead of returning what the previous login left.
            NeedReGetAppStore = true;
            NeedReGetMyAppList = true;

            // The update list is cleared under its lock because the background fetch of an earlier
            // call may still be writing to it; the other lists are cleared directly.
            _myAppFullInfoList.Clear();
            _myAppAuthorizeList.Clear();
            lock (_updateInfoLock)
            {
                MyAppUpdateInfoList.Clear();
            }
            AppStoreInfoList.Clear();
            AppOpenRoleCache.Clear();

            // Runs before the update fetch has filled MyAppUpdateInfoList, so on this first pass
            // every app gets the current-version ShowVer text; the version text changes only after
            // a later reload.
            LoadMyAppFullInfo_DB2Memory();

            // Each delegate sleeps 2000 ms before its work, so the server calls start about two
            // seconds after login; the two delegates run in parallel with each other.
            Action ac_task1 = new Action(() =>
            {
                Thread.Sleep(2000);
                AppBLL.UploadOrgidMainAppAndUpdateAppToServerNew();
            });
            ac_task1.BeginInvoke(null, null);


            // The fetch delegate is started with a completion callback, so AppDataSync begins only
            // after GetAppUpdateInfoFromWeb has returned, whether it succeeded, returned early or
            // logged an exception.
            Action ac_task2 = new Action(() =>
            {
                Thread.Sleep(2000);
                GetAppUpdateInfoFromWeb();
            });
            ac_task2.BeginInvoke(new AsyncCallback(GetAppUpdateInfoCallback), null);
        }

        /// <summary>
        /// Runs on the thread that finished the update fetch and immediately hands AppDataSync to
        /// another delegate, so the callback itself returns at once and the sync runs on its own
        /// pool thread.
        /// </summary>
        private static void GetAppUpdateInfoCallback(IAsyncResult r)
        {
            Action ac_sync = new Action(() =>
            {
                AppDataSync();
            });
            ac_sync.BeginInvoke(null, null);
        }

        /// <summary>
        /// 加载完整的我的应用信息，提供刷新
        /// </summary>
        public static void LoadMyAppFullInfo_DB2Memory()
        {
            // Without a logged-in org, nothing is reloaded and the previous _myAppFullInfoList
            // stays as it was.
            if (UserAndSoftInfo.loginReturnInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                return;
            }
            DataLog.WriteLog("刷新我的应用列表完整信息到内存中");

            // A new list replaces the field rather than clearing the old one, so a list reference
            // handed out earlier by GetMyAppListFromDB keeps its old contents. The authorization
            // cache is reloaded first so that GetAppAuth_Memory below sees current rows.
            _myAppFullInfoList = new List<AppInfoModel>();

            //先刷新基本授权信息
            LoadMyAppAuthorize_DB2Memory();

            // The left join keeps every T_OrgApp row of the org even without a T_AppInfo row, in
            // which case all ai columns come back DBNull and map to "". The join is on AppID only,
            // so if T_AppInfo holds several rows for one AppID the app is added once per row.
            // OrgVer carries the org's installed version, separate from ai.AppVer.
            string sSql = string.Format(@"select r.AppID AppID,r.AppVer OrgVer,r.LocalState LocalState,ai.* from (select AppID,AppVer,LocalState from T_OrgApp where OrgID='{0}') r
                                                            left join (select * from T_AppInfo) ai 
                                                            on r.appid=ai.appid", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID));

            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            // An empty result or a missing table leaves the freshly created list empty.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppInfoModel model = new AppInfoModel();

                    model.AppID = dr["AppID"].ToString();
                    // Each column follows the same rule: DBNull becomes "", anything else its
                    // ToString text.
                    model.LocalVer = dr["OrgVer"].GetType() == typeof(DBNull) ? "" : dr["OrgVer"].ToString();
                    model.AppName = dr["appname"].GetType() == typeof(DBNull) ? "" : dr["appname"].ToString();
                    model.ShowName = dr["appshowname"].GetType() == typeof(DBNull) ? "" : dr["appshowname"].ToString();
                    model.ProductIconUrl = dr["appiconurl"].GetType() == typeof(DBNull) ? "" : dr["appiconurl"].ToString();
                    model.Summary = dr["apppresent"].GetType() == typeof(DBNull) ? "" : dr["apppresent"].ToString();
                    // The size gets a unit suffix, so a stored "12" becomes "12 M"; AddAppInfoToDB
                    // later strips the trailing M when writing back.
                    model.AppSize = dr["appsetupsize"].GetType() == typeof(DBNull) ? "" : (dr["appsetupsize"].ToString() + " M");
                    model.AppSetupUrl = dr["appsetupurl"].GetType() == typeof(DBNull) ? "" : dr["appsetupurl"].ToString();
                    model.AppSetupMD5 = dr["appsetupmd5"].GetType() == typeof(DBNull) ? "" : dr["appsetupmd5"].ToString();
                    model.AppVerReleaseDate = dr["appverreleasedate"].GetType() == typeof(DBNull) ? "" : dr["appverreleasedate"].ToString();
                    model.InstallPath = dr["appinstallpath"].GetType() == typeof(DBNull) ? "" : dr["appinstallpath"].ToString();
                    model.AppDeveloper = dr["appdeveloper"].GetType() == typeof(DBNull) ? "" : dr["appdeveloper"].ToString();
                    model.isRelation = dr["appisrelation"].GetType() == typeof(DBNull) ? "" : dr["appisrelation"].ToString();
                    model.productRelation = dr["apprelationapps"].GetType() == typeof(DBNull) ? "" : dr["apprelationapps"].ToString();
                    model.isEnable = dr["appisenable"].GetType() == typeof(DBNull) ? "" : dr["appisenable"].ToString();
                    model.closeProcess = dr["appcloseprocess"].GetType() == typeof(DBNull) ? "" : dr["appcloseprocess"].ToString();
                    model.AppNeedPlatformMinVer = dr["appneedplatformminver"].GetType() == typeof(DBNull) ? "" : dr["appneedplatformminver"].ToString();
                    model.AppUpdateLog = dr["appupdatelog"].GetType() == typeof(DBNull) ? "" : dr["appupdatelog"].ToString();
                    model.AppThumbnails = dr["appthumbnails"].GetType() == typeof(DBNull) ? "" : dr["appthumbnails"].ToString();
                    model.IMAGE_BASE_URL = dr["ImageBaseUrl"].GetType() == typeof(DBNull) ? "" : dr["ImageBaseUrl"].ToString();
                    model.chargesFlag = dr["chargesFlag"].GetType() == typeof(DBNull) ? "" : dr["chargesFlag"].ToString();
                    model.productType = dr["productType"].GetType() == typeof(DBNull) ? "" : dr["productType"].ToString();
                    model.isUpgrading = dr["isUpgrading"].GetType() == typeof(DBNull) ? "" : dr["isUpgrading"].ToString();
                    model.shortcutName = dr["shortcutName"].GetType() == typeof(DBNull) ? "" : dr["shortcutName"].ToString();
                    model.installationPath = dr["installationPath"].GetType() == typeof(DBNull) ? "" : dr["installationPath"].ToString();
                    model.registryName = dr["registryName"].GetType() == typeof(DBNull) ? "" : dr["registryName"].ToString();
                    model.isLocalInstalled = dr["isLocalInstalled"].GetType() == typeof(DBNull) ? "" : dr["isLocalInstalled"].ToString();
                    model.isDeleteShortcuts = dr["isDeleteShortcuts"].GetType() == typeof(DBNull) ? "" : dr["isDeleteShortcuts"].ToString();
                    model.LocalPath = dr["LocalPath"].GetType() == typeof(DBNull) ? "" : dr["LocalPath"].ToString();
                    model.LocalState = dr["LocalState"].GetType() == typeof(DBNull) ? "" : dr["LocalState"].ToString();

                    #region 计算版本显示信息
                    // The version text depends on whether the update cache holds an entry for this
                    // app. For example, LocalVer "1.2" with no entry gives "当前版本：1.2", while an
                    // entry with clientVersion "1.3" gives "最新版本：1.3".
                    AppUpdateInfoModel updateModel;
                    lock (_updateInfoLock)
                    {
                        updateModel = AppBLLNew.MyAppUpdateInfoList.Find(a => 
                            a.clientId == model.AppID);
                    }
                    if (updateModel == null)
                    {
                        model.ShowVer = "当前版本："+model.LocalVer;
                    }
                    else
                    {
                        model.ShowVer = "最新版本：" + updateModel.clientVersion;
                    }
                    #endregion
                    #region 计算授权显示信息
                    // The authorization text is copied only when a T_OrgAppAuthorize row exists
                    // for the app; otherwise ShouquanXinxi keeps whatever default the model has.
                    AppAuthorizeModel authModel = AppBLLNew.GetAppAuth_Memory(model.AppID);
                    if (authModel != null)
                    {
                        model.ShouquanXinxi = authModel.AppAuthorizeText;
                    }
                    #endregion

                    _myAppFullInfoList.Add(model);

                }
            }
        }

        /// <summary>
        /// 获取所有完整的我的应用信息，必须从服务器端刷新的才调用的，由上述调用LoadMyAppFullInfo_DB2Memory()统一加载
        /// </summary>
        /// <returns></returns>
        public static List<AppInfoModel> GetMyAppListFromDB()
        {
             // Returns the cached list while NeedReGetMyAppList is off and reloads from the
             // database when it is on, so a sync step that sets the flag makes the next call see
             // its changes. Without a logged-in org it returns a new empty list and leaves the
             // cache as it is.
             if (UserAndSoftInfo.loginReturnInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
             {
                return new List<AppInfoModel>();
             }

             DataLog.WriteLog("获取我的应用列表完整信息");

             // The returned object is the live static list, not a copy, so callers see later
             // in-place changes until the next reload replaces the field.
             if (!AppBLLNew.NeedReGetMyAppList)
             {
                 DataLog.WriteLog("不需要重新获取我的列表，直接返回内存中的");
                 return _myAppFullInfoList;
             }

             LoadMyAppFullInfo_DB2Memory();

             // The flag is cleared only after the reload finishes; a background sync that sets it
             // again afterwards triggers another reload on the next call.
             AppBLLNew.NeedReGetMyAppList = false;

             return _myAppFullInfoList;
        }      

        /// <summary>
        /// 根据AppID从计算后的内存中的应用列表中获取单个应用完整信息
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static AppInfoModel GetMyAppFullInfo_Memory(string appid)
        {
            // Searches only the last loaded list; it returns the first entry with that AppID, or
            // null when the app is absent or the list has not been loaded.
            return _myAppFullInfoList.Find(m => m.AppID == appid);
        }

        /// <summary>
        /// 从数据库中加载我的应用授权信息到内存中
        /// </summary>
        public static void LoadMyAppAuthorize_DB2Memory()
        {
            if (UserAndSoftInfo.loginReturnInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                return;
            }
            // Clearing before the query means a failed or empty query leaves no authorization rows
            // cached at all, not the previous ones.
            _myAppAuthorizeList.Clear();

            string sSql = string.Format("SELECT * FROM T_OrgAppAuthorize where OrgID='{0}'", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID));

            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppAuthorizeModel item = new AppAuthorizeModel();
                    item.AppID = dr["AppID"].ToString();
                    item.IsCanTry = dr["IsCanTry"].GetType() == typeof(DBNull) ? "" : dr["IsCanTry"].ToString();
                    item.IsShowPayButton = dr["IsShowPayButton"].GetType() == typeof(DBNull) ? "" : dr["IsShowPayButton"].ToString();
                    item.PayButtonText = dr["PayButtonText"].GetType() == typeof(DBNull) ? "" : dr["PayButtonText"].ToString();
                    item.PayUrl = dr["PayUrl"].GetType() == typeof(DBNull) ? "" : dr["PayUrl"].ToString();
                    item.IsShowPayHistoryButton = dr["IsShowPayHistoryButton"].GetType() == typeof(DBNull) ? "" : dr["IsShowPayHistoryButton"].ToString();
                    item.PayHistoryButtonText = dr["PayHistoryButtonText"].GetType() == typeof(DBNull) ? "" : dr["PayHistoryButtonText"].ToString();
                    item.PayHistoryUrl = dr["PayHistoryUrl"].GetType() == typeof(DBNull) ? "" : dr["PayHistoryUrl"].ToString();
                    item.AppAuthorizeText = dr["AppAuthorizeText"].GetType() == typeof(DBNull) ? "" : dr["AppAuthorizeText"].ToString();
                    item.IsAdventRemind = dr["IsAdventRemind"].GetType() == typeof(DBNull) ? "" : dr["IsAdventRemind"].ToString();
                    item.IsStartSoftware = dr["IsStartSoftware"].GetType() == typeof(DBNull) ? "" : dr["IsStartSoftware"].ToString();
                    item.ProductReminder = dr["ProductReminder"].GetType() == typeof(DBNull) ? "" : dr["ProductReminder"].ToString();
                    _myAppAuthorizeList.Add(item);
                }
            }
        }

        /// <summary>
        /// 获取缓存中的授权信息
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static AppAuthorizeModel GetAppAuth_Memory(string appid)
        {
            // Reflects the table only as of the last LoadMyAppAuthorize_DB2Memory; rows written by
            // AppAuthorizeSync are not visible here until a reload.
            return _myAppAuthorizeList.Find(m => m.AppID == appid);
        }

        /// <summary>
        /// Reads the authorization row straight from T_OrgAppAuthorize, bypassing the memory cache.
        /// Only the first matching row is used. It returns null when no org is logged in or the
        /// table has no row for the app.
        /// </summary>
        public static AppAuthorizeModel GetAppAuthorizeFromDB(string appid)
        {
            if (UserAndSoftInfo.loginReturnInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                return null;
            }

            string sSql = string.Format("SELECT * FROM T_OrgAppAuthorize where OrgID='{0}' and AppID='{1}'", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID), SqlValue(appid));

            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                AppAuthorizeModel auth = new AppAuthorizeModel();
                auth.AppID = dr["AppID"].ToString();
                auth.IsCanTry = dr["IsCanTry"].GetType() == typeof(DBNull) ? "" : dr["IsCanTry"].ToString();
                auth.IsShowPayButton = dr["IsShowPayButton"].GetType() == typeof(DBNull) ? "" : dr["IsShowPayButton"].ToString();
                auth.PayButtonText = dr["PayButtonText"].GetType() == typeof(DBNull) ? "" : dr["PayButtonText"].ToString();
                auth.PayUrl = dr["PayUrl"].GetType() == typeof(DBNull) ? "" : dr["PayUrl"].ToString();
                auth.IsShowPayHistoryButton = dr["IsShowPayHistoryButton"].GetType() == typeof(DBNull) ? "" : dr["IsShowPayHistoryButton"].ToString();
                auth.PayHistoryButtonText = dr["PayHistoryButtonText"].GetType() == typeof(DBNull) ? "" : dr["PayHistoryButtonText"].ToString();
                auth.PayHistoryUrl = dr["PayHistoryUrl"].GetType() == typeof(DBNull) ? "" : dr["PayHistoryUrl"].ToString();
                auth.AppAuthorizeText = dr["AppAuthorizeText"].GetType() == typeof(DBNull) ? "" : dr["AppAuthorizeText"].ToString();
                auth.IsAdventRemind = dr["IsAdventRemind"].GetType() == typeof(DBNull) ? "" : dr["IsAdventRemind"].ToString();
                auth.IsStartSoftware = dr["IsStartSoftware"].GetType() == typeof(DBNull) ? "" : dr["IsStartSoftware"].ToString();
                auth.ProductReminder = dr["ProductReminder"].GetType() == typeof(DBNull) ? "" : dr["ProductReminder"].ToString();
                return auth;
            }
            return null;
        }

        /// <summary>
        /// 从服务器端获取软件升级信息缓存到内存中
        /// 注：自动升级任务调用
        /// </summary>
        public static void GetAppUpdateInfoFromWeb()
        {
            // Asks the server which of the org's apps have updates and merges the answer into
            // MyAppUpdateInfoList. The whole request and merge run inside one try block, so any
            // exception is logged and the method returns normally.
            DataLog.WriteLog("从后台获取我的应用升级信息");

            if (UserAndSoftInfo.loginReturnInfo == null)
                return;

            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                return;

            try
            {
                // With no T_OrgApp rows for the org there is nothing to ask about, so no request
                // is sent and the update cache is left alone.
                List<AppVerInfoS> ordAppVersions = GetOrgAppVerFromDB(UserAndSoftInfo.loginReturnInfo.ORGID);
                if (ordAppVersions.Count == 0)
                    return;

                var requestParam = new
                {
                    orgid = UserAndSoftInfo.loginReturnInfo.ORGID,
                    clientVersions = ordAppVersions
                };

                // Sends the org id plus one clientId/clientVersion pair per local T_OrgApp row to
                // "getUpdates", passing 5000 as the timeout argument.
                ReturnDataModel rdm = RequestDataHelper.RequestData("getUpdates", requestParam, 5000);
                // Only a "0000" return code with non-empty content is processed; any other answer
                // changes neither the cache nor the refresh flag.
                if (rdm.returnCode == "0000" && !string.IsNullOrEmpty(rdm.content))
                {
                        List<AppUpdateInfoModel> list = JsonConvert.DeserializeObject<List<AppUpdateInfoModel>>(rdm.content);

                        string sLog = "";
                        foreach (AppUpdateInfoModel uModel in list)
                        {
                            sLog += uModel.clientId;
                            lock (_updateInfoLock)
                            {
                                // Entries are replaced by clientId: an existing one is removed and
                                // the new one appended, so it moves to the end. With [A, B] and an
                                // answer for A, the list becomes [B, A'].
                                int pos = MyAppUpdateInfoList.FindIndex(a => a.clientId == uModel.clientId);
                                if (pos >= 0)
                                {
                                    MyAppUpdateInfoList.RemoveAt(pos);
                                    MyAppUpdateInfoList.Add(uModel);
                                }
                                else
                                {
                                    MyAppUpdateInfoList.Add(uModel);
                                }
                            }
                        }
                        // Ids are appended with no separator, so updates for "A" and "B" are
                        // logged as "AB".
                        DataLog.WriteLog("获取应用升级信息：" + sLog);

                        //根据版本升级，刷新我的应用列表
                        if (list.Count > 0)
                        {
                            // Any returned update raises the flag, so the next GetMyAppListFromDB
                            // rebuilds ShowVer with the new versions.
                            AppBLLNew.NeedReGetMyAppList = true;
                            DataLog.WriteLog("需要重新获取我的列表");
                        }
                }
            }
            catch (Exception err)
            {
                LogHelper.ErrorLog("GetAppUpdateInfoFromWeb", err);
            }
        }

        /// <summary>
        /// 根据当前可用版本查询我的应用升级信息
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static AppUpdateInfoModel GetAppUpdateInfo_Memory(string appid)
        {
            // Returns the shared model held in the cache, so changes to its fields by a caller are
            // seen by every other reader.
            lock (_updateInfoLock)
            {
                return MyAppUpdateInfoList.Find(m => m.clientId == appid);
            }
        }

        /// <summary>
        /// Puts a locally known update into the cache by removing any entry for the app and then
        /// adding a new one built from the arguments. createDate is always set to "", and the
        /// removal and the add each take the lock on their own.
        /// </summary>
        public static void AddUpdateInfoToMemory(string appid, string newver, string installpath, string url, string md5, string isforce, string platformver, string desc)
        {
            RemoveUpdateInfoFromMemory(appid);
            
            AppUpdateInfoModel model = new AppUpdateInfoModel();
            model.clientId = appid;
            model.clientVersion = newver;
            model.description = desc;
            model.platformVersion = platformver;
            model.isforce = isforce;
            model.url = url;
            model.createDate = "";
            model.md5 = md5;

            lock (_updateInfoLock)
            {
                MyAppUpdateInfoList.Add(model);
            }

        }

        /// <summary>
        /// Removes only the first entry with that clientId; if none exists, nothing changes.
        /// </summary>
        public static void RemoveUpdateInfoFromMemory(string appid)
        {
            lock (_updateInfoLock)
            {
                AppUpdateInfoModel model = MyAppUpdateInfoList.Find(m => m.clientId == appid);
                if (model != null)
                {
                    MyAppUpdateInfoList.Remove(model);
                }
            }
        }


        /// <summary>
        /// 获取从服务器端获取应用商店信息到缓存中
        /// </summary>
        public static void GetAppStoreInfoFromWeb()
        {
            // Rebuilds AppStoreInfoList from the "getAppStore" answer, but only while
            // NeedReGetAppStore is on. A successful rebuild turns the flag off, so later calls
            // return at once until AppDataInit sets it again.
            if (UserAndSoftInfo.loginReturnInfo == null)
                return;

            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                return;

            if (!NeedReGetAppStore)
                return;

            var requestParam = new
            {
                orgid = UserAndSoftInfo.loginReturnInfo.ORGID
            };

            ReturnDataModel rdm = RequestDataHelper.RequestData("getAppStore", requestParam, 5000);
            if (rdm.returnCode == "0000" && !string.IsNullOrEmpty(rdm.content))
            {
                // The store list is emptied only after a successful answer, so a failed request
                // keeps the previous entries.
                AppStoreInfoList.Clear();

                List<AppServerInfoModel> list = JsonConvert.DeserializeObject<List<AppServerInfoModel>>(rdm.content);

                // Loaded once before the loop and used to mark which store apps are already in
                // this org's T_OrgApp list.
                List<AppInfoModel> myList = GetMyAppInfoFromDB();

                foreach (AppServerInfoModel apsm in list)
                {
                    AppInfoModel model = new AppInfoModel();

                    model.AppName = apsm.productName;
                    model.AppID = apsm.productId;
                    model.NewVer = apsm.productVersion;
                    model.ShowName = apsm.productShowName;
                    // The unit suffix is added to the server size here as well, so "12" becomes
                    // "12 M".
                    model.AppSize = apsm.productSize + " M";
                    model.Summary = apsm.productPresent;
                    model.InstallPath = apsm.productInstallPath;
                    model.ProductIconUrl = apsm.ProductIconUrl;
                    model.AppNeedPlatformMinVer = apsm.platformVersion;
                    model.AppSetupMD5 = apsm.productMd5;
                    model.AppSetupUrl = apsm.productInstallUrl;
                    model.Summary = apsm.productPresent;
                    model.AppVerReleaseDate = apsm.productDate;
                    model.AppUpdateLog = apsm.productRecord;
                    model.AppThumbnails = apsm.productImage;
                    model.IMAGE_BASE_URL = apsm.IMAGE_BASE_URL;
                    model.isEnable = apsm.isEnable;
                    model.chargesFlag = apsm.chargesFlag;
                    // The server sends the type as a code; "1", "2" and "3" become exe, url and
                    // dll, and any other value is kept as it is.
                    model.productType = AppTypeInt2String(apsm.productType);
                    model.isUpgrading = apsm.isUpgrading;
                    model.shortcutName = apsm.shortcutName;
                    model.installationPath = apsm.installationPath;
                    model.registryName = apsm.registryName;
                    model.isLocalInstalled = apsm.isLocalInstalled;
                    model.isDeleteShortcuts = apsm.isDeleteShortcuts;
                    // CurOrgIsSetup is true when at least one T_OrgApp row of the org has this
                    // product id.
                    if (myList.Where(m => m.AppID == apsm.productId).ToList().Count > 0)
                    {
                        model.CurOrgIsSetup = true;
                    }
                    else
                    {
                        model.CurOrgIsSetup = false;
                    }
                    AppStoreInfoList.Add(model);
                }

                // Set only on the success path, so a failed request leaves the flag on and the
                // next call tries the server again.
                NeedReGetAppStore = false;
            }
            else
            {
                //获取失败，到数据库中刷新是否已安装状态
                if (AppStoreInfoList != null)
                {
                    // On failure only the installed marks of the cached entries are refreshed from
                    // the database, so apps added to T_OrgApp since the last rebuild show as
                    // installed.
                    List<AppInfoModel> myList = GetMyAppInfoFromDB();

                    foreach (AppInfoModel item in AppStoreInfoList)
                    {
                        if (myList.Where(m => m.AppID == item.AppID).ToList().Count > 0)
                        {
                            item.CurOrgIsSetup = true;
                        }
                        else
                        {
                            item.CurOrgIsSetup = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 从缓存中获取应用商店中的某应用信息
        /// </summary>
        /// <returns></returns>
        public static AppInfoModel GetAppStoreInfoFromMemory(string appid)
        {
            // Looks up only the cached store list; it returns null until a successful
            // GetAppStoreInfoFromWeb has filled it.
            return AppStoreInfoList.Find(m => m.AppID == appid);
        }

        /// <summary>
        /// 从服务器端获取应用商店信息
        /// </summary>
        /// <returns></returns>
        public static List<AppInfoModel> GetAppStoreInfoFromWeb(string orgid)
        {
            // Builds store entries for any org id without touching the cache or NeedReGetAppStore.
            // Unlike the cached version it sets neither isEnable nor CurOrgIsSetup, and it returns
            // an empty list on an empty org id or a failed request.
            List<AppInfoModel> list = new List<AppInfoModel>();

            if (string.IsNullOrEmpty(orgid))
                return list;

            var requestParam = new
            {
                orgid = orgid
            };

            ReturnDataModel rdm = RequestDataHelper.RequestData("getAppStore", requestParam, 5000);
            if (rdm.returnCode == "0000" && !string.IsNullOrEmpty(rdm.content))
            {
                List<AppServerInfoModel> modelList = JsonConvert.DeserializeObject<List<AppServerInfoModel>>(rdm.content);

                foreach (AppServerInfoModel apsm in modelList)
                {
                    AppInfoModel model = new AppInfoModel();

                    model.AppName = apsm.productName;
                    model.AppID = apsm.productId;
                    model.NewVer = apsm.productVersion;
                    model.ShowName = apsm.productShowName;
                    model.AppSize = apsm.productSize + " M";
                    model.Summary = apsm.productPresent;
                    model.InstallPath = apsm.productInstallPath;
                    model.ProductIconUrl = apsm.ProductIconUrl;
                    model.AppNeedPlatformMinVer = apsm.platformVersion;
                    model.AppSetupMD5 = apsm.productMd5;
                    model.AppSetupUrl = apsm.productInstallUrl;
                    model.Summary = apsm.productPresent;
                    model.AppVerReleaseDate = apsm.productDate;
                    model.AppUpdateLog = apsm.productRecord;
                    model.AppThumbnails = apsm.productImage;
                    model.IMAGE_BASE_URL = apsm.IMAGE_BASE_URL;
                    model.chargesFlag = apsm.chargesFlag;
                    model.productType = AppTypeInt2String(apsm.productType);
                    model.isUpgrading = apsm.isUpgrading;
                    model.shortcutName = apsm.shortcutName;
                    model.installationPath = apsm.installationPath;
                    model.registryName = apsm.registryName;
                    model.isLocalInstalled = apsm.isLocalInstalled;
                    model.isDeleteShortcuts = apsm.isDeleteShortcuts;
                    list.Add(model);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads the org's T_OrgApp rows joined to their T_AppInfo details. It is used only to mark
        /// installed store apps, so only AppID matters to its callers.
        /// </summary>
        private static List<AppInfoModel> GetMyAppInfoFromDB()
        {
            List<AppInfoModel> list = new List<AppInfoModel>();

            if (UserAndSoftInfo.loginReturnInfo == null || string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                return list;
            }

            // The join also matches the version, so an app whose T_OrgApp version has no T_AppInfo
            // row of that same version still appears, with all detail fields "" and LocalVer taken
            // from T_OrgApp.
            string sSql = string.Format(@"select r.*,ai.* from (select AppID,AppVer from T_OrgApp where OrgID='{0}') r
                                                            left join (select * from T_AppInfo) ai 
                                                            on r.appid=ai.appid and r.appver=ai.appver", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID));

            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppInfoModel model = new AppInfoModel();

                    model.AppID = dr["AppID"].ToString();
                    model.LocalVer = dr["AppVer"].GetType() == typeof(System.DBNull) ? "" : dr["AppVer"].ToString();
                    model.AppName = dr["appname"].GetType() == typeof(System.DBNull) ? "" : dr["appname"].ToString();
                    model.ShowName = dr["appshowname"].GetType() == typeof(System.DBNull) ? "" : dr["appshowname"].ToString();
                    model.ProductIconUrl = dr["appiconurl"].GetType() == typeof(System.DBNull) ? "" : dr["appiconurl"].ToString();
                    model.Summary = dr["apppresent"].GetType() == typeof(System.DBNull) ? "" : dr["apppresent"].ToString();
                    model.AppSize = dr["appsetupsize"].GetType() == typeof(System.DBNull) ? "" : (dr["appsetupsize"].ToString() + " M");
                    model.AppSetupUrl = dr["appsetupurl"].GetType() == typeof(System.DBNull) ? "" : dr["appsetupurl"].ToString();
                    model.AppSetupMD5 = dr["appsetupmd5"].GetType() == typeof(System.DBNull) ? "" : dr["appsetupmd5"].ToString();
                    model.AppVerReleaseDate = dr["appverreleasedate"].GetType() == typeof(System.DBNull) ? "" : dr["appverreleasedate"].ToString();
                    model.InstallPath = dr["appinstallpath"].GetType() == typeof(System.DBNull) ? "" : dr["appinstallpath"].ToString();
                    model.AppDeveloper = dr["appdeveloper"].GetType() == typeof(System.DBNull) ? "" : dr["appdeveloper"].ToString();
                    model.isRelation = dr["appisrelation"].GetType() == typeof(System.DBNull) ? "" : dr["appisrelation"].ToString();
                    model.productRelation = dr["apprelationapps"].GetType() == typeof(System.DBNull) ? "" : dr["apprelationapps"].ToString();
                    model.isEnable = dr["appisenable"].GetType() == typeof(System.DBNull) ? "" : dr["appisenable"].ToString();
                    model.closeProcess = dr["appcloseprocess"].GetType() == typeof(System.DBNull) ? "" : dr["appcloseprocess"].ToString();
                    model.AppNeedPlatformMinVer = dr["appneedplatformminver"].GetType() == typeof(System.DBNull) ? "" : dr["appneedplatformminver"].ToString();
                    model.AppUpdateLog = dr["appupdatelog"].GetType() == typeof(System.DBNull) ? "" : dr["appupdatelog"].ToString();
                    model.AppThumbnails = dr["appthumbnails"].GetType() == typeof(System.DBNull) ? "" : dr["appthumbnails"].ToString();                    

                    list.Add(model);

                }
            }

            return list;
        }

        /// <summary>
        /// Reads the first T_AppInfo row for the app regardless of org and returns null when there
        /// is none. AddAppInfoToDB uses the null result to decide whether to insert.
        /// </summary>
        public static AppInfoModel GetAppInfoFromDB(string appid, string appver = "")
        {
            string sSql = "";
                    // Only AppID filters the query; the appver argument does not affect which row
                    // is read.
                    sSql = string.Format("select * from T_AppInfo where AppID='{0}'", SqlValue(appid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];

                AppInfoModel model = new AppInfoModel();

                model.AppID = dr["AppID"].ToString();
                // Here LocalVer is T_AppInfo's own AppVer, not the org's installed version used by
                // the my-app list.
                model.LocalVer = dr["AppVer"].GetType() == typeof(System.DBNull) ? "" : dr["AppVer"].ToString();
                model.AppName = dr["appname"].GetType() == typeof(System.DBNull) ? "" : dr["appname"].ToString();
                model.ShowName = dr["appshowname"].GetType() == typeof(System.DBNull) ? "" : dr["appshowname"].ToString();
                model.ProductIconUrl = dr["appiconurl"].GetType() == typeof(System.DBNull) ? "" : dr["appiconurl"].ToString();
                model.Summary = dr["apppresent"].GetType() == typeof(System.DBNull) ? "" : dr["apppresent"].ToString();
                model.AppSize = dr["appsetupsize"].GetType() == typeof(System.DBNull) ? "" : (dr["appsetupsize"].ToString() + " M");
                model.AppSetupUrl = dr["appsetupurl"].GetType() == typeof(System.DBNull) ? "" : dr["appsetupurl"].ToString();
                model.AppSetupMD5 = dr["appsetupmd5"].GetType() == typeof(System.DBNull) ? "" : dr["appsetupmd5"].ToString();
                model.AppVerReleaseDate = dr["appverreleasedate"].GetType() == typeof(System.DBNull) ? "" : dr["appverreleasedate"].ToString();
                model.InstallPath = dr["appinstallpath"].GetType() == typeof(System.DBNull) ? "" : dr["appinstallpath"].ToString();
                model.AppDeveloper = dr["appdeveloper"].GetType() == typeof(System.DBNull) ? "" : dr["appdeveloper"].ToString();
                model.isRelation = dr["appisrelation"].GetType() == typeof(System.DBNull) ? "" : dr["appisrelation"].ToString();
                model.productRelation = dr["apprelationapps"].GetType() == typeof(System.DBNull) ? "" : dr["apprelationapps"].ToString();
                model.isEnable = dr["appisenable"].GetType() == typeof(System.DBNull) ? "" : dr["appisenable"].ToString();
                model.closeProcess = dr["appcloseprocess"].GetType() == typeof(System.DBNull) ? "" : dr["appcloseprocess"].ToString();
                model.AppNeedPlatformMinVer = dr["appneedplatformminver"].GetType() == typeof(System.DBNull) ? "" : dr["appneedplatformminver"].ToString();
                model.AppUpdateLog = dr["appupdatelog"].GetType() == typeof(System.DBNull) ? "" : dr["appupdatelog"].ToString();
                model.AppThumbnails = dr["appthumbnails"].GetType() == typeof(System.DBNull) ? "" : dr["appthumbnails"].ToString(); 
                model.chargesFlag = dr["chargesFlag"].GetType() == typeof(System.DBNull) ? "" : dr["chargesFlag"].ToString();
                model.productType = dr["productType"].GetType() == typeof(System.DBNull) ? "" : dr["productType"].ToString();
                model.isUpgrading = dr["isUpgrading"].GetType() == typeof(System.DBNull) ? "" : dr["isUpgrading"].ToString();
                model.shortcutName = dr["shortcutName"].GetType() == typeof(System.DBNull) ? "" : dr["shortcutName"].ToString();
                model.installationPath = dr["installationPath"].GetType() == typeof(System.DBNull) ? "" : dr["installationPath"].ToString();
                model.registryName = dr["registryName"].GetType() == typeof(System.DBNull) ? "" : dr["registryName"].ToString();
                model.isLocalInstalled = dr["isLocalInstalled"].GetType() == typeof(System.DBNull) ? "" : dr["isLocalInstalled"].ToString();
                model.isDeleteShortcuts = dr["isDeleteShortcuts"].GetType() == typeof(System.DBNull) ? "" : dr["isDeleteShortcuts"].ToString();
                model.LocalPath = dr["LocalPath"].GetType() == typeof(System.DBNull) ? "" : dr["LocalPath"].ToString();

                return model;
            }
            return null;
        }

        /// <summary>
        /// 获取我的应用列表中的指定应用的详细信息
        /// </summary>
        /// <returns></returns>
        public static AppInfoModel GetMyAppInfoFromDB(string appid)
        {
            //解决App信息刷新后（下载后刷新），列表没有更新的问题
            OrgAppInfo appbase = GetOrgAppFromDB(UserAndSoftInfo.loginReturnInfo.ORGID, appid);
            // The caller must have a logged-in org, since ORGID is read directly. A null row means
            // the app is not in this org's T_OrgApp list, so no detail is returned even when
            // T_AppInfo has it.
            if(appbase == null)
            {
                return null;
            }

            string sSql = string.Format("select * from T_AppInfo where AppID='{0}'", SqlValue(appid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];

                AppInfoModel model = new AppInfoModel();

                model.AppID = dr["AppID"].ToString();
                // Version and local state come from the org's T_OrgApp row while all other fields
                // come from T_AppInfo, so the result matches what LoadMyAppFullInfo_DB2Memory
                // would build for the same app.
                model.LocalVer = appbase.AppVer;
                model.AppName = dr["appname"].GetType() == typeof(DBNull) ? "" : dr["appname"].ToString();
                model.ShowName = dr["appshowname"].GetType() == typeof(DBNull) ? "" : dr["appshowname"].ToString();
                model.ProductIconUrl = dr["appiconurl"].GetType() == typeof(DBNull) ? "" : dr["appiconurl"].ToString();
                model.Summary = dr["apppresent"].GetType() == typeof(DBNull) ? "" : dr["apppresent"].ToString();
                model.AppSize = dr["appsetupsize"].GetType() == typeof(DBNull) ? "" : (dr["appsetupsize"].ToString() + " M");
                model.AppSetupUrl = dr["appsetupurl"].GetType() == typeof(DBNull) ? "" : dr["appsetupurl"].ToString();
                model.AppSetupMD5 = dr["appsetupmd5"].GetType() == typeof(DBNull) ? "" : dr["appsetupmd5"].ToString();
                model.AppVerReleaseDate = dr["appverreleasedate"].GetType() == typeof(DBNull) ? "" : dr["appverreleasedate"].ToString();
                model.InstallPath = dr["appinstallpath"].GetType() == typeof(DBNull) ? "" : dr["appinstallpath"].ToString();
                model.AppDeveloper = dr["appdeveloper"].GetType() == typeof(DBNull) ? "" : dr["appdeveloper"].ToString();
                model.isRelation = dr["appisrelation"].GetType() == typeof(DBNull) ? "" : dr["appisrelation"].ToString();
                model.productRelation = dr["apprelationapps"].GetType() == typeof(DBNull) ? "" : dr["apprelationapps"].ToString();
                model.isEnable = dr["appisenable"].GetType() == typeof(DBNull) ? "" : dr["appisenable"].ToString();
                model.closeProcess = dr["appcloseprocess"].GetType() == typeof(DBNull) ? "" : dr["appcloseprocess"].ToString();
                model.AppNeedPlatformMinVer = dr["appneedplatformminver"].GetType() == typeof(DBNull) ? "" : dr["appneedplatformminver"].ToString();
                model.AppUpdateLog = dr["appupdatelog"].GetType() == typeof(DBNull) ? "" : dr["appupdatelog"].ToString();
                model.AppThumbnails = dr["appthumbnails"].GetType() == typeof(DBNull) ? "" : dr["appthumbnails"].ToString();
                model.chargesFlag = dr["chargesFlag"].GetType() == typeof(System.DBNull) ? "" : dr["chargesFlag"].ToString();
                model.productType = dr["productType"].GetType() == typeof(System.DBNull) ? "" : dr["productType"].ToString();
                model.isUpgrading = dr["isUpgrading"].GetType() == typeof(System.DBNull) ? "" : dr["isUpgrading"].ToString();
                model.shortcutName = dr["shortcutName"].GetType() == typeof(System.DBNull) ? "" : dr["shortcutName"].ToString();
                model.installationPath = dr["installationPath"].GetType() == typeof(System.DBNull) ? "" : dr["installationPath"].ToString();
                model.registryName = dr["registryName"].GetType() == typeof(System.DBNull) ? "" : dr["registryName"].ToString();
                model.isLocalInstalled = dr["isLocalInstalled"].GetType() == typeof(System.DBNull) ? "" : dr["isLocalInstalled"].ToString();
                model.isDeleteShortcuts = dr["isDeleteShortcuts"].GetType() == typeof(System.DBNull) ? "" : dr["isDeleteShortcuts"].ToString();
                model.LocalPath = dr["LocalPath"].GetType() == typeof(System.DBNull) ? "" : dr["LocalPath"].ToString();
                model.LocalState = appbase.LocalState;

                return model;
            }
            return null;
        }

        /// <summary>
        /// 添加AppInfo基本信息到本地数据库
        /// </summary>
        /// <param name="model"></param>
        public static void AddAppInfoToDB(AppInfoModel model)
        {
            //作为应用商店中应用无授权域名的应用，授权界面要取到应用显示名称，而改页面获取不到应用商店中的信息，所以单独添加对应用信息的保存
            //但应用下载后安装前存在了信息，后续的安装中不能按下列sql新增，应该改成更新，并初始化ClientConfig的一定字段
            if (GetAppInfoFromDB(model.AppID, "") == null)
            {
                // Inserts only when no T_AppInfo row exists for the AppID, so an existing row is
                // never changed here. NewVer is written into AppVer, and the size loses its
                // trailing M: "12 M" becomes "12 " after ToUpper and TrimEnd. AppSize must not be
                // null, since ToUpper is called on it.
                string sSql =
                    string.Format(
                        "insert into T_AppInfo(AppID,AppVer,AppName,AppShowName,AppIconUrl,AppPresent,AppSetupSize,AppSetupUrl,AppSetupMD5,AppVerReleaseDate,AppInstallPath,AppDeveloper,AppIsRelation,AppRelationApps,AppIsEnable,AppCloseProcess,AppNeedPlatformMinVer,AppUpdateLog,AppThumbnails,chargesFlag,productType,isUpgrading,shortcutName,installationPath,registryName,isLocalInstalled,isDeleteShortcuts,LocalPath) values('{0}','{1}','{2}','{3}','{4}','{5}', '{6}', '{7}','{8}', '{9}', '{10}','{11}', '{12}', '{13}', '{14}','{15}', '{16}','{17}','{18}','{19}','{20}','{21}','{22}','{23}','{24}','{25}','{26}','{27}')",
                        SqlValue(model.AppID), SqlValue(model.NewVer), SqlValue(model.AppName), SqlValue(model.ShowName), SqlValue(model.ProductIconUrl), SqlValue(model.Summary),
                        SqlValue(model.AppSize.ToUpper().TrimEnd('M')), SqlValue(model.AppSetupUrl), SqlValue(model.AppSetupMD5),
                        SqlValue(model.AppVerReleaseDate), SqlValue(model.InstallPath), SqlValue(model.AppDeveloper), SqlValue(model.isRelation),
                        SqlValue(model.productRelation), SqlValue(model.isEnable), SqlValue(model.closeProcess), SqlValue(model.AppNeedPlatformMinVer),
                        SqlValue(model.AppUpdateLog), SqlValue(model.AppThumbnails), SqlValue(model.chargesFlag), SqlValue(model.productType),
                        SqlValue(model.isUpgrading), SqlValue(model.shortcutName), SqlValue(model.installationPath), SqlValue(model.registryName),
                        SqlValue(model.isLocalInstalled), SqlValue(model.isDeleteShortcuts), SqlValue(model.LocalPath));
                // Written as a single statement outside a transaction; the result of
                // ExecuteNonQuery is not checked.
                GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sSql);
            }
        }

        /// <summary>
        /// 进入本地验证用户名和密码之后进行数据的同步
        /// </summary>
        public static void AppDataSync()
        {
            // The order matters. OrgAppsSync first inserts the missing T_OrgApp and T_AppInfo stub
            // rows; AppInfoSync then builds its request from T_OrgApp and can only update rows
            // that exist; AppAuthorizeSync sends versions read from T_OrgApp as well.
            DataLog.WriteLog("进入同步流程");

            OrgAppsSync();
            AppInfoSync();
            AppAuthorizeSync();
        }

        /// <summary>
        /// 从服务器端同步企业应用安装列表
        /// </summary>
        private static void OrgAppsSync()
        {
            // Adds to local T_OrgApp every app the server lists for this org and OS that is not
            // there yet. It only inserts: apps missing from the server answer are never removed
            // here.
            if (UserAndSoftInfo.loginReturnInfo == null)
                return;

            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                return;

            DataLog.WriteLog("同步企业安装应用");

            // The OS name is sent with the org id so the server can answer with the app list for
            // this client's system.
            string osname = new GetOSystem().GetOSystemName();

            var requestParam = new
            {
                orgid = UserAndSoftInfo.loginReturnInfo.ORGID,
                osName = osname
            };

            // Only a "0000" answer with content changes the database; on any other answer both
            // tables stay as they were.
            ReturnDataModel rdm = RequestDataHelper.RequestData("getClientSofts", requestParam, 5000);
            if (rdm.returnCode == "0000"
                && !string.IsNullOrEmpty(rdm.content))
            {
                //取得服务器端应该安装的应用列表清单
                List<AppVerInfoS> listOrgApp = JsonConvert.DeserializeObject<List<AppVerInfoS>>(rdm.content);
                //从本地安装列表获取应安装的应用基本信息
                List<string> localOrgAppList = GetOrgAppFromDB(UserAndSoftInfo.loginReturnInfo.ORGID);
                //从本地获取应安装应用版本信息，主要保证应用基本信息刷新
                List<AppVerInfo> localOrgAppInfoVerList = GetAppInfoVerFromDB();

                // Two statement batches are collected, one for T_OrgApp and one for T_AppInfo,
                // with dupList and appInfoDupList holding org+app keys so an app repeated in the
                // server answer is inserted only once.
                ArrayList sqlList = new ArrayList();
                ArrayList appInfoSqlList = new ArrayList();
                List<string> dupList = new List<string>();
                List<string> appInfoDupList = new List<string>();
                //防止有默认不需存储的应用，但指定版本存储的情况（以后少用）,默认主应用和升级应用，主应用可以指定
                foreach (AppVerInfoS appVer in listOrgApp)
                {
                    // These two client ids are never inserted here, whatever version the server
                    // sends.
                    if(appVer.clientId == "DALMEVIA_Update" || appVer.clientId == "DALMEVIA_iManager")
                    {
                        continue;
                    }

                    // Apps already present in T_OrgApp are skipped entirely, including the
                    // T_AppInfo stub check below, so their stored version is not changed by this
                    // method.
                    if (localOrgAppList.FindIndex(a => a == appVer.clientId) < 0)
                    {

                        string otherOrgid = "";
                        // When AppBLL.IsOtherOrgUseApp returns true, the row is still inserted,
                        // but its AppVer column gets the string returned in otherOrgid instead of
                        // the server's clientVersion.
                        if (AppBLL.IsOtherOrgUseApp(appVer.clientId, out otherOrgid))
                        {
                            //这种情况本地不存储安装列表，下载是指定下载版本
                            if (!dupList.Contains(UserAndSoftInfo.loginReturnInfo.ORGID + appVer.clientId))
                            {
                                string sql = string.Format("insert into T_OrgApp(OrgID,AppID,AppVer) values('{0}','{1}','{2}')", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID), SqlValue(appVer.clientId), SqlValue(otherOrgid));
                                sqlList.Add(sql);
                                dupList.Add(UserAndSoftInfo.loginReturnInfo.ORGID + appVer.clientId);
                            }
                        }
                        else
                        {
                            // In the normal case the server's clientVersion becomes the org's
                            // installed version for the app.
                            if (!dupList.Contains(UserAndSoftInfo.loginReturnInfo.ORGID + appVer.clientId))
                            {
                                string sql = string.Format("insert into T_OrgApp(OrgID,AppID,AppVer) values('{0}','{1}','{2}')", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID), SqlValue(appVer.clientId), SqlValue(appVer.clientVersion));
                                sqlList.Add(sql);
                                dupList.Add(UserAndSoftInfo.loginReturnInfo.ORGID + appVer.clientId);
                            }
                        }

                        //如果本地没有的话，插入一条基本信息，由后续的AppInfoSync进行升级
                        if (localOrgAppInfoVerList.FindIndex(m=>m.AppID == appVer.clientId) < 0)
                        {
                            // A stub row with only AppID, AppVer and the fixed UpdateTime text is
                            // added for an app that has no T_AppInfo row of any version;
                            // AppInfoSync fills in the remaining columns later.
                            if (!appInfoDupList.Contains(UserAndSoftInfo.loginReturnInfo.ORGID + appVer.clientId))
                            {
                                appInfoSqlList.Add(string.Format("insert into T_AppInfo(AppID,AppVer,UpdateTime) values('{0}','{1}','1900-01-01 00:00:01')", SqlValue(appVer.clientId), SqlValue(appVer.clientVersion)));
                                appInfoDupList.Add(UserAndSoftInfo.loginReturnInfo.ORGID + appVer.clientId);
                            }
                        }
                    }
                }

                // T_OrgApp rows are committed first and as one batch, separate from the T_AppInfo
                // stubs, so the second batch can fail without undoing the first.
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlList);

                // The my-app list is marked stale only when T_OrgApp rows were added; stub rows
                // alone do not raise the flag.
                if(sqlList.Count > 0)
                {
                    //刷新新的企业应用列表，重新判断可安装和可升级状态
                    NeedReGetMyAppList = true;
                }

                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(appInfoSqlList);
            }
        }

        /// <summary>
        /// 从服务器端同步应用基本信息
        /// </summary>
        public static void AppInfoSync()
        {
            // Sends one entry per T_OrgApp row of the org to "getProduct" and rewrites the
            // matching T_AppInfo rows with the returned details. It never inserts, so an answer
            // for an AppID with no T_AppInfo row changes nothing.
            if (UserAndSoftInfo.loginReturnInfo == null)
                return;

            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                return;

            DataLog.WriteLog("同步应用基本信息");

            // Every entry carries the same fixed date text, taken from the query itself, along
            // with the org's AppVer for that app.
            List<AppInfoUpdateTimeS> localOrgAppInfoList = GetOrgAppUpdateTimeFromDB(UserAndSoftInfo.loginReturnInfo.ORGID);

            ReturnDataModel rdm = RequestDataHelper.RequestData("getProduct", localOrgAppInfoList, 5000);
            if (rdm.returnCode == "0000"
                && !string.IsNullOrEmpty(rdm.content))
            {
                List<AppServerInfoModel> list = JsonConvert.DeserializeObject<List<AppServerInfoModel>>(rdm.content);

                ArrayList sqlList = new ArrayList();

                foreach (AppServerInfoModel m in list)
                {
                    // The placeholders are not in argument order along the column list: index 17
                    // is productId and is used only in the where clause, and ImageBaseUrl through
                    // isDeleteShortcuts take indexes 18 to 26. Adding a column means keeping both
                    // numberings in step. AppVer and UpdateTime are not changed.
                    string strSql = string.Format(@"update T_AppInfo set 
                                                AppName='{0}', 
                                                AppShowName='{1}', 
                                                AppIconUrl='{2}', 
                                                AppPresent='{3}',
                                                AppSetupSize='{4}',
                                                AppSetupUrl='{5}',
                                                AppSetupMD5='{6}',
                                                AppVerReleaseDate='{7}',
                                                AppInstallPath='{8}',
                                                AppDeveloper='{9}',
                                                AppIsRelation='{10}',
                                                AppRelationApps='{11}',
                                                AppIsEnable='{12}',
                                                AppCloseProcess='{13}',
                                                AppNeedPlatformMinVer='{14}',
                                                AppUpdateLog='{15}',
                                                AppThumbnails='{16}',
                                                ImageBaseUrl='{18}',
                                                chargesFlag='{19}',
                                                productType='{20}',
                                                isUpgrading='{21}',
                                                shortcutName='{22}',
                                                installationPath='{23}',
                                                registryName='{24}',
                                                isLocalInstalled='{25}',
                                                isDeleteShortcuts='{26}'
                                                where AppID='{17}'",
                                                SqlValue(m.productName),
                                                SqlValue(m.productShowName),
                                                SqlValue(m.ProductIconUrl),
                                                SqlValue(m.productPresent),
                                                SqlValue(m.productSize),
                                                SqlValue(m.productInstallUrl),
                                                SqlValue(m.productMd5),
                                                SqlValue(m.productDate),
                                                SqlValue(m.productInstallPath),
                                                SqlValue(m.developer),
                                                SqlValue(m.isRelation),
                                                SqlValue(m.productRelation),
                                                SqlValue(m.isEnable),
                                                SqlValue(m.closeProcess),
                                                SqlValue(m.platformVersion),
                                                SqlValue(m.productRecord),
                                                SqlValue(m.productImage),
                                                SqlValue(m.productId),
                                                SqlValue(m.IMAGE_BASE_URL),
                                                SqlValue(m.chargesFlag),
                                                SqlValue(AppTypeInt2String(m.productType)),
                                                SqlValue(m.isUpgrading),
                                                SqlValue(m.shortcutName),
                                                SqlValue(m.installationPath),
                                                SqlValue(m.registryName),
                                                SqlValue(m.isLocalInstalled),
                                                SqlValue(m.isDeleteShortcuts)
                                    );

                    sqlList.Add(strSql);
                }

                // All updates are committed as one batch.
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlList);

                // Any returned product raises the flag, even if its update matched no row.
                if(sqlList.Count>0)
                {
                    //根据版本升级，刷新我的应用列表
                    NeedReGetMyAppList = true;
                }
            }
        }

        /// <summary>
        /// 从服务器端获取最新应用信息
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static AppServerInfoModel GetNewestAppInfoFromWeb(string appid)
        {
            // Asks "getProduct" about a single app, sending the fixed version text "999" and a
            // fixed date, and returns the first product of the answer. It returns null on a failed
            // request or an empty answer and writes nothing locally.
            List<AppInfoUpdateTimeS> localOrgAppInfoList = new List<AppInfoUpdateTimeS>();
            localOrgAppInfoList.Add(new AppInfoUpdateTimeS()
            {
                productId = appid,
                productVersion = "999",
                productDate = "2000-01-01 00:00:01"
            });
            ReturnDataModel rdm = RequestDataHelper.RequestData("getProduct", localOrgAppInfoList, 5000);
            if (rdm.returnCode == "0000"
                && !string.IsNullOrEmpty(rdm.content))
            {
                List<AppServerInfoModel> list = JsonConvert.DeserializeObject<List<AppServerInfoModel>>(rdm.content);

                foreach (AppServerInfoModel asm in list)
                {
                    // The type code is converted in place on each returned model, so callers get
                    // "exe", "url" or "dll" instead of "1", "2" or "3".
                    asm.productType = AppBLLNew.AppTypeInt2String(asm.productType);
                }

                if (list.Count > 0)
                {
                    return list[0];
                }
            }
            return null;
        }

        /// <summary>
        /// 从服务器端获取应用授权信息
        /// </summary>
        public static void AppAuthorizeSync()
        {
            // Replaces the org's authorization rows in T_OrgAppAuthorize with the answer of
            // "getUpdateInfoAndAuth" for every app in T_OrgApp. The memory cache is not touched;
            // it picks the new rows up at the next LoadMyAppFullInfo_DB2Memory.
            if(UserAndSoftInfo.loginReturnInfo == null)
                return;

            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                return;

            DataLog.WriteLog("同步应用授权信息");

            // With no T_OrgApp rows no request is sent, and existing authorization rows stay as
            // they are.
            List<AppVerInfoS> localVerList = GetOrgAppVerFromDB(UserAndSoftInfo.loginReturnInfo.ORGID);
            if (localVerList.Count == 0)
                return;
            
            var requestParam = new
            {
                orgid = UserAndSoftInfo.loginReturnInfo.ORGID,
                clientVersions = localVerList
            };
                
            ReturnDataModel rdm = RequestDataHelper.RequestData("getUpdateInfoAndAuth", requestParam, 5000);
            if (rdm.returnCode == "0000"
                && !string.IsNullOrEmpty(rdm.content))
            {
                List<AppAuthorizeModel> list = JsonConvert.DeserializeObject<List<AppAuthorizeModel>>(rdm.content);
                ArrayList sqlList = new ArrayList();
                ArrayList sqlList2 = new ArrayList();
                

                foreach (AppAuthorizeModel m in list)
                {
                    // Each returned app gets a delete of its old row followed by an insert, which
                    // keeps at most one row per org and app as long as the answer lists each app
                    // once.
                    string strSql = string.Format("delete from T_OrgAppAuthorize where OrgID='{0}' and AppID='{1}'", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID), SqlValue(m.AppID));
                    sqlList.Add(strSql);

                    // IsAdventRemind, IsStartSoftware and ProductReminder are not in the insert,
                    // so those columns hold whatever the table gives new rows, and readers map
                    // DBNull to "".
                    string strSql1 = string.Format(@"insert into T_OrgAppAuthorize(OrgID,
                                            AppID, 
                                            IsCanTry, 
                                            IsShowPayButton, 
                                            PayButtonText, 
                                            PayUrl, 
                                            IsShowPayHistoryButton, 
                                            PayHistoryButtonText, 
                                            PayHistoryUrl,
                                            AppAuthorizeText) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')",
                                            SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID),
                                            SqlValue(m.AppID),
                                            SqlValue(m.IsCanTry),
                                            SqlValue(m.IsShowPayButton),
                                            SqlValue(m.PayButtonText),
                                            SqlValue(m.PayUrl),
                                            SqlValue(m.IsShowPayHistoryButton),
                                            SqlValue(m.PayHistoryButtonText),
                                            SqlValue(m.PayHistoryUrl),
                                            SqlValue(m.AppAuthorizeText));
                    sqlList2.Add(strSql1);
                }
                // All deletes are committed before any insert, in two separate batches; if the
                // insert batch fails, the affected apps are left with no authorization row.
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlList);
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlList2);

                // Set on every successful answer, even an empty one, so the next list request
                // reloads the authorization text.
                AppBLLNew.NeedReGetMyAppList = true;
                DataLog.WriteLog("同步授权完成，需要重新获取我的列表");
            }
        }

        /// <summary>
        /// 从服务器端获取应用授权信息
        /// </summary>
        public static void AppAuthorizeSync(string appid,string appver = "1.0")
        {
            // Same delete-and-insert refresh as the overload above, but for one app; the version
            // sent is the appver argument, "1.0" when omitted, not the version stored in T_OrgApp.
            if (UserAndSoftInfo.loginReturnInfo == null)
                return;

            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
                return;

            DataLog.WriteLog(string.Format("同步单个应用({0})授权信息",appid));

            List<AppVerInfoS> localVerList = new List<AppVerInfoS>();
            // A single request entry is built, so the server answer normally concerns only this
            // app, but every returned entry is still written.
            localVerList.Add(new AppVerInfoS() { clientId = appid, clientVersion = appver });

            var requestParam = new
            {
                orgid = UserAndSoftInfo.loginReturnInfo.ORGID,
                clientVersions = localVerList
            };

            ReturnDataModel rdm = RequestDataHelper.RequestData("getUpdateInfoAndAuth", requestParam, 5000);
            if (rdm.returnCode == "0000"
                && !string.IsNullOrEmpty(rdm.content))
            {
                List<AppAuthorizeModel> list = JsonConvert.DeserializeObject<List<AppAuthorizeModel>>(rdm.content);
                ArrayList sqlList = new ArrayList();
                ArrayList sqlList2 = new ArrayList();


                foreach (AppAuthorizeModel m in list)
                {
                    string strSql = string.Format("delete from T_OrgAppAuthorize where OrgID='{0}' and AppID='{1}'", SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID), SqlValue(m.AppID));
                    sqlList.Add(strSql);

                    string strSql1 = string.Format(@"insert into T_OrgAppAuthorize(OrgID,
                                            AppID, 
                                            IsCanTry, 
                                            IsShowPayButton, 
                                            PayButtonText, 
                                            PayUrl, 
                                            IsShowPayHistoryButton, 
                                            PayHistoryButtonText, 
                                            PayHistoryUrl,
                                            AppAuthorizeText) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')",
                                            SqlValue(UserAndSoftInfo.loginReturnInfo.ORGID),
                                            SqlValue(m.AppID),
                                            SqlValue(m.IsCanTry),
                                            SqlValue(m.IsShowPayButton),
                                            SqlValue(m.PayButtonText),
                                            SqlValue(m.PayUrl),
                                            SqlValue(m.IsShowPayHistoryButton),
                                            SqlValue(m.PayHistoryButtonText),
                                            SqlValue(m.PayHistoryUrl),
                                            SqlValue(m.AppAuthorizeText));
                    sqlList2.Add(strSql1);
                }
                // As in the full sync, deletes and inserts are separate batches.
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlList);
                GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlList2);

                AppBLLNew.NeedReGetMyAppList = true;
                DataLog.WriteLog("同步授权完成，需要重新获取我的列表");
            }
        }

        /// <summary>
        /// Returns the AppIDs in the org's T_OrgApp rows, skipping rows whose AppID is DBNull, and
        /// an empty list when there are none.
        /// </summary>
        private static List<string> GetOrgAppFromDB(string orgid)
        {
            List<string> list = new List<string>();

            string sSql = string.Format("select AppID from T_OrgApp where OrgID='{0}'",SqlValue(orgid));

            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr["AppID"].GetType() != typeof(System.DBNull))
                    {
                        list.Add(dr["AppID"].ToString());
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Reads AppID and AppVer of every T_AppInfo row for all orgs. OrgAppsSync uses it to
        /// decide whether an app needs a stub row, so a row from another org counts too.
        /// </summary>
        private static List<AppVerInfo> GetAppInfoVerFromDB()
        {
            List<AppVerInfo> list = new List<AppVerInfo>();

            string sSql = "select AppID,AppVer from T_AppInfo";

            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppVerInfo appver = new AppVerInfo();
                    appver.AppID = dr["AppID"].ToString();
                    appver.AppVer = dr["AppVer"].ToString();
                    list.Add(appver);
                }
            }
            return list;
        }

        /// <summary>
        /// Pairs each T_AppInfo row of the org's apps with its UpdateTime, falling back to the
        /// fixed date text when the column is DBNull.
        /// </summary>
        private static List<AppInfoUpdateTimeS> GetOrgAppInfoUpdateTimeFromDB(string orgid)
        {
            List<AppInfoUpdateTimeS> list = new List<AppInfoUpdateTimeS>();

            string sSql = string.Format("select AppID,AppVer,UpdateTime from T_AppInfo where AppID in (select AppID from T_OrgApp where OrgID='{0}')", SqlValue(orgid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppInfoUpdateTimeS appinfo = new AppInfoUpdateTimeS();
                    appinfo.productId = dr["AppID"].ToString();
                    appinfo.productVersion = dr["AppVer"].ToString();
                    if (dr["UpdateTime"].GetType() != typeof(System.DBNull))
                    {
                        appinfo.productDate = dr["UpdateTime"].ToString();
                    }
                    else
                    {
                        appinfo.productDate = "1900-01-01 00:00:01";
                    }

                    list.Add(appinfo);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds the "getProduct" request list for AppInfoSync from T_OrgApp alone, so apps are
        /// included even when T_AppInfo has no row for them yet.
        /// </summary>
        private static List<AppInfoUpdateTimeS> GetOrgAppUpdateTimeFromDB(string orgid)
        {
            List<AppInfoUpdateTimeS> list = new List<AppInfoUpdateTimeS>();

            // UpdateTime is a constant column in the query, so every entry gets the same date text
            // and never the DBNull branch below.
            string sSql = string.Format("select AppID,AppVer,'1900-01-01 00:00:01' UpdateTime from T_OrgApp where OrgID='{0}'", SqlValue(orgid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppInfoUpdateTimeS appinfo = new AppInfoUpdateTimeS();
                    appinfo.productId = dr["AppID"].ToString();
                    appinfo.productVersion = dr["AppVer"].ToString();
                    if (dr["UpdateTime"].GetType() != typeof(System.DBNull))
                    {
                        appinfo.productDate = dr["UpdateTime"].ToString();
                    }
                    else
                    {
                        appinfo.productDate = "1900-01-01 00:00:01";
                    }
                    list.Add(appinfo);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns one clientId/clientVersion pair per T_OrgApp row of the org, as sent to
        /// "getUpdates" and "getUpdateInfoAndAuth".
        /// </summary>
        private static List<AppVerInfoS> GetOrgAppVerFromDB(string orgid)
        {
            List<AppVerInfoS> list = new List<AppVerInfoS>();

            string sSql = string.Format("select * from T_OrgApp  where orgid='{0}'",SqlValue(orgid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AppVerInfoS appinfo = new AppVerInfoS();
                    appinfo.clientId = dr["AppID"].ToString();
                    appinfo.clientVersion = dr["AppVer"].ToString();
                    list.Add(appinfo);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the first T_OrgApp row for the org and app, or null when there is none; a DBNull
        /// AppVer or LocalState becomes "" through ToString.
        /// </summary>
        private static OrgAppInfo GetOrgAppFromDB(string orgid,string appid)
        {
            string sSql = string.Format("select * from T_OrgApp  where orgid='{0}' and AppID='{1}'", SqlValue(orgid),SqlValue(appid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sSql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];

                return new OrgAppInfo()
                {
                    AppID=appid,
                    AppVer=dr["AppVer"].ToString(),
                    LocalState = dr["LocalState"].ToString()
                };                
            }
            return null;
        }
        
        /// <summary>
        /// 添加安装时应用打开入口参数到缓存中
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="role"></param>
        public static void AddAppOpenRoleToCache(string appid,AppServerInfoModel role)
        {
            // Adds or replaces the entry for the app, so the last call for an appid wins. The
            // dictionary is keyed by string, so a null appid throws.
            if(AppOpenRoleCache.ContainsKey(appid))
            {
                AppOpenRoleCache[appid] = role;
                return;
            }
            AppOpenRoleCache.Add(appid, role);
        }

        /// <summary>
        /// 获取缓存中的应用打开方式信息
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static AppServerInfoModel GetAppOpenRoleFromCache(string appid)
        {
            // Returns null when the app has no cached entry; AppDataInit clears the whole cache on
            // each login.
            if (AppOpenRoleCache.ContainsKey(appid))
            {
                return AppOpenRoleCache[appid];
            }
            return null;
        }

        /// <summary>
        /// 从缓存中移走应用打开方式信息
        /// </summary>
        /// <param name="appid"></param>
        public static void RemoveAppOpenRoleFromCache(string appid)
        {
            // Removing an app with no entry does nothing.
            if(AppOpenRoleCache.ContainsKey(appid))
            {
                AppOpenRoleCache.Remove(appid);
            }
        }

        /// <summary>
        /// Maps the server's type codes: "1" gives "exe", "2" gives "url", "3" gives "dll". Any
        /// other value, null included, is returned unchanged, so converting an already converted
        /// "exe" again leaves it as "exe".
        /// </summary>
        public static string AppTypeInt2String(string iType)
        {
            switch (iType)
            {
                case "1":
                    return "exe";
                case "2":
                    return "url";
                case "3":
                    return "dll";
                default:
                    return iType;
            }
        }
    }
}

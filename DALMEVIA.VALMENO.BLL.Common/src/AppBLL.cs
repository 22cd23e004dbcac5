/*
 * Keeps a client's local record of installed applications in step with a server, for the
 * organisation whose ORGID comes from the current login in UserAndSoftInfo.loginReturnInfo. Local
 * data is reached through GlobalManager's local DAL and sits in two table families, SubSoftInfo
 * and T_OrgApp (with T_AppInfo), so many operations exist once per family;
 * UpdateMainAppVerToLocalDB chooses between them by checking whether T_OrgApp exists. Values are
 * placed into SQL text only after SqlText doubles their single quotes. Server calls go through
 * NetRequestHelper to URLs looked up by name in GlobalManager: pulling the org's app list into
 * SubSoftInfo, uploading installed versions, deleting entries, querying open rights, trial logs
 * and rankings, with some answers kept in static fields for the rest of the process. Methods that
 * read the login info without a null check expect a user to be logged in before they run.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Framework.RequestData;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// Every member is static, so callers use the class without creating instances and share its
    /// state through the static fields below.
    /// </summary>
    public class AppBLL
    {
        #region 内存全局变量

        /// <summary>
        /// Process-wide list shared with other classes; nothing in this class reads or writes it.
        /// </summary>
        public static List<AppInfoModel> MyAppInfoList = new List<AppInfoModel>();

        /// <summary>
        /// Process-wide map from app id to server role info; nothing in this class reads or writes
        /// it.
        /// </summary>
        public static Dictionary<string, AppServerInfoModel> MyAppServerRoleInfo = new Dictionary<string, AppServerInfoModel>();

        /// <summary>
        /// App-store role info keyed by app id; SetupAppForceSilent reads it and returns false for
        /// any id that has not been added here beforehand.
        /// </summary>
        public static Dictionary<string, AppServerInfoModel> AppStoreServerRoleInfo = new Dictionary<string, AppServerInfoModel>();

        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // Doubling each quote keeps a value inside its quoted SQL literal, e.g. it's becomes
            // it''s. A null value returns null, which string.Format renders as an empty string, so
            // the column receives ''.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取应用启动参数信息
        /// </summary>
        /// <param name="appid">应用ID</param>
        /// <returns></returns>
        public static AppStartParameterModel GetAppStartParameter(string appid,string appVer,out string errormsg)
        {
            // errormsg is set to a user message only when the request or the parsing throws; a
            // missing login returns null with errormsg left empty, so callers must check the
            // return value as well.
            errormsg = "";
            try
            {
                if (UserAndSoftInfo.loginReturnInfo == null)
                {
                    LogHelper.WriteLog(typeof(AppBLL).GetType() + ".GetAppStartParameter方法中：用户登录信息为空");
                    return null;
                }
                string userid = UserAndSoftInfo.loginReturnInfo.USER_ID;
                // The server expects 0 for an individual user and 1 for any other kind of user.
                string userType = UserAndSoftInfo.loginReturnInfo.isIndividualUser ? 0.ToString() : 1.ToString();
                string productid = appid;
                string productVersion = appVer;
                string orgid = UserAndSoftInfo.loginReturnInfo.ORGID;
                string postData = "userId=" + userid + "&userType=" + userType + "&productId=" + productid + "&productVersion=" + productVersion + "&orgId=" + orgid;
                string msg = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetAppStartParameter"), postData);
                // A response that deserializes to nothing yields null here, while a malformed
                // response throws and lands in the catch below.
                return JsonConvert.DeserializeObject<AppStartParameterModel>(msg);
            }
            catch (Exception ex)
            {
                errormsg = "连接服务器异常，请稍后重试。";
                return null;
            }
        }

        /// <summary>
        /// 添加应用信息至本地数据库
        /// </summary>
        /// <param name="srmodel">应用信息</param>
        public static void AddAppInfoToLocalDB(AppServerInfoModel srmodel)
        {
            IDAL localdal = GlobalManager.instance.GetLocalDAL();

            // Check-then-insert on (clientid, orgid): an existing row for this app and the current
            // org is left untouched, so changes to it must go through UpdateLocalDBWithApp or
            // UpdateAppInfoToLocalDB.
            string sql = string.Format("select clientid from SubSoftInfo where clientid='{0}' and orgid='{1}'", SqlText(srmodel.productId), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            DataSet ds = localdal.Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return;
            }

            // Fields such as productSize and isEnable pass through SqlText, which calls ToString
            // on them, so every column is written as quoted text.
            sql = string.Format("insert into SubSoftInfo(clientid,subname,subversion,orgid,product_installpath,productshowname,productPresent,productSize,isenable,productRelation,parameter,closeProcess) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}')", SqlText(srmodel.productId), SqlText(srmodel.productName), SqlText(srmodel.productVersion), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID), SqlText(srmodel.productInstallPath),
                 SqlText(srmodel.productShowName), SqlText(srmodel.productPresent), SqlText(srmodel.productSize), SqlText(srmodel.isEnable), SqlText(srmodel.productRelation), SqlText(srmodel.parameter), SqlText(srmodel.closeProcess));
            localdal.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 保存应用安装状态信息至本地数据库
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appver"></param>
        /// <param name="ls"></param>
        public static void AddAppInfoToLocalDBNew(string appid,string appver, AppLocalSetupState ls = AppLocalSetupState.NONE)
        {
            IDAL localdal = GlobalManager.instance.GetLocalDAL();

            // Same check-then-insert pattern as AddAppInfoToLocalDB, but against T_OrgApp; an
            // existing row keeps its old version and state.
            string sql = string.Format("select AppID from T_OrgApp where AppID='{0}' and OrgID='{1}'", SqlText(appid), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            DataSet ds = localdal.Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return;
            }

            // The state is stored as the enum member's name, which is the text
            // GetAppLocalSetupState parses back with Enum.Parse.
            sql = string.Format("insert into T_OrgApp(OrgID,AppID,AppVer,LocalState) values('{0}','{1}','{2}','{3}')", SqlText(UserAndSoftInfo.loginReturnInfo.ORGID), SqlText(appid), SqlText(appver),ls.ToString());
            localdal.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 判断本地数据库中是否已经使用了此应用
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static bool IsUseAppForOrg(string orgId, string appid)
        {
            // Checks the SubSoftInfo table; IsUseAppForOrgNew asks the same question of T_OrgApp,
            // and the two can disagree when only one table holds the app.
            IDAL localdal = GlobalManager.instance.GetLocalDAL();

            string sql = string.Format("select clientid from SubSoftInfo where clientid='{0}' and orgid='{1}'", SqlText(appid), SqlText(orgId));
            DataSet ds = localdal.Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断本地数据库中是否已经使用了此应用
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static bool IsUseAppForOrgNew(string orgId, string appid)
        {
            IDAL localdal = GlobalManager.instance.GetLocalDAL();

            // True when any row exists; the row's version and state are not examined.
            string sql = string.Format("select AppID from T_OrgApp where AppID='{0}' and OrgID='{1}'", SqlText(appid), SqlText(orgId));
            DataSet ds = localdal.Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加或者更新本地用户应用信息
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="appid"></param>
        /// <param name="appver"></param>
        /// <param name="ls"></param>
        public static void AddOrUpdateLocalOrgApp(string orgId, string appid, string appver, AppLocalSetupState ls = AppLocalSetupState.NONE, string localexepath="")
        {
            // The three statements run through ExecuteSqlTran, so the delete and re-insert replace
            // the org's row as one unit rather than leaving the app missing between them.
            var sqlAL = new ArrayList();
            //先删除已有记录
            sqlAL.Add(string.Format("delete from T_OrgApp where OrgID='{0}' and AppID='{1}'", SqlText(orgId), SqlText(appid)));
            //再插入新的记录
            sqlAL.Add(string.Format("insert into T_OrgApp(OrgID,AppID,AppVer,LocalState) values('{0}','{1}','{2}','{3}')", SqlText(orgId), SqlText(appid), SqlText(appver), ls.ToString()));
            //更新应用运行时路径
            sqlAL.Add(string.Format("update T_AppInfo set LocalPath='{0}' where AppID='{1}'", SqlText(localexepath), SqlText(appid)));

            GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlAL);
        }

        /// <summary>
        /// 判断（用户/应用）是否是本地EXE应用
        /// </summary>
        /// <param name="orgid"></param>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static bool IsOrgAppLocalExe(string orgid, string appid)
        {
            IDAL localdal = GlobalManager.instance.GetLocalDAL();

            // Only rows whose stored state text is exactly LOCAL count, matching the enum name
            // written by AddOrUpdateLocalOrgApp.
            string sql = string.Format("select LocalState from T_OrgApp where AppID='{0}' and OrgID='{1}' and LocalState='{2}'", SqlText(appid),SqlText(orgid), "LOCAL");
            DataSet ds = localdal.Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取本地应用安装状态
        /// </summary>
        /// <param name="orgid"></param>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static AppLocalSetupState GetAppLocalSetupState(string orgid, string appid)
        {
            IDAL sysdal = GlobalManager.instance.GetLocalDAL();
            // Returned unchanged when the org has no row for the app or the stored state is NULL.
            AppLocalSetupState state = AppLocalSetupState.NOSETUP;

            string sql = string.Format("select LocalState from T_OrgApp where AppID='{0}' and OrgID='{1}'", SqlText(appid),SqlText(orgid));
            DataSet ds = sysdal.Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // Only the first row is read; with no ORDER BY, the provider decides which row
                // that is if several exist.
                DataRow row = ds.Tables[0].Rows[0];
                if(row["LocalState"].GetType()!=typeof(DBNull))
                {
                    // Enum.Parse throws ArgumentException for text that names no member of
                    // AppLocalSetupState, and the exception reaches the caller.
                    state = (AppLocalSetupState)Enum.Parse(typeof(AppLocalSetupState), row["LocalState"].ToString());
                }
            }
            return state;
        }

        /// <summary>
        /// 更新本地数据库中应用信息
        /// </summary>
        /// <param name="srmodel"></param>
        public static void UpdateLocalDBWithApp(AppServerInfoModel srmodel)
        {
            IDAL sysdal = GlobalManager.instance.GetLocalDAL();

            // The WHERE clause has no orgid term, so every org's SubSoftInfo row for this client
            // id receives the new name, version and icon.
            string sql = string.Format("update SubSoftInfo set subname='{0}', productshowname='{1}', subversion='{2}', productPresent='{3}', productSize='{4}', isenable='{5}', productRelation='{6}', parameter='{7}', closeProcess='{8}', productIcon='{9}' where clientid='{10}'",
                SqlText(srmodel.productName), SqlText(srmodel.productShowName), SqlText(srmodel.productVersion), SqlText(srmodel.productPresent), SqlText(srmodel.productSize), SqlText(srmodel.isEnable), SqlText(srmodel.productRelation), SqlText(srmodel.parameter), SqlText(srmodel.closeProcess), SqlText(srmodel.ProductIconUrl), SqlText(srmodel.productId));
            sysdal.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 更新本地数据库中应用版本
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="appver"></param>
        public static void UpdateLocalDBWithAppNew(string appid,string appver)
        {
            IDAL sysdal = GlobalManager.instance.GetLocalDAL();

            // Sets the version on every org's T_OrgApp row for this app, since the filter is the
            // app id alone.
            string sql = string.Format("update T_OrgApp set AppVer='{0}' where AppID='{1}'", SqlText(appver), SqlText(appid));
            sysdal.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 更新本地客户端程序版本
        /// </summary>
        public static void UpdateAppVerToLocalDBNew(string appid,string ver)
        {
            string sql = "";
            IDAL sysdal = GlobalManager.instance.GetLocalDAL();
            // Same statement as UpdateLocalDBWithAppNew; both leave LocalState and other columns
            // as they are.
            sql = string.Format("update T_OrgApp set AppVer='{0}' where AppID='{1}'", SqlText(ver), SqlText(appid));
            sysdal.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 更新本地数据库中主程序版本
        /// </summary>
        /// <param name="ver"></param>
        public static void UpdateMainAppVerToLocalDB(string ver)
        {
            IDAL sysdal = GlobalManager.instance.GetLocalDAL();

            string sql = "";
            // sqlite_master lists the tables of the SQLite database, so this query finds out
            // whether the T_OrgApp table exists before choosing which table to write.
            DataSet ds = sysdal.Query("select * from sqlite_master where type = 'table' and name = 'T_OrgApp'");
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                sql = string.Format("update T_OrgApp set AppVer='{0}' where AppID='DALMEVIA_iManager'", SqlText(ver));
                sysdal.ExecuteNonQuery(sql);
            }
            else
            {
                // Without T_OrgApp the version goes into SubSoftInfo's subVersion column for the
                // main program's client id.
                sql = string.Format("update SubSoftInfo set subVersion='{0}' where clientid='DALMEVIA_iManager'", SqlText(ver));
                sysdal.ExecuteNonQuery(sql);
            }
        }


        /// <summary>
        /// Deletes every UserAction row for every org; any exception is caught and dropped, so
        /// callers cannot tell whether rows were removed.
        /// </summary>
        public static void DelUserAction()
        {
            try
            {
                string sql = "";
                sql = "delete from UserAction";
                GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {

            }
        }
        

        public static void SetNewVerFirstRunToLocalDB()
        {
            string sql = "";
            // The statement has no WHERE clause, so every sys_config row gets IsFirstRun set to
            // the text True.
            sql = string.Format("update sys_config set IsFirstRun='True'");
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 更新本地数据库中应用信息
        /// </summary>
        /// <param name="model"></param>
        public static void UpdateAppInfoToLocalDB(AppServerInfoModel model)
        {
            // A model whose error field is "9" leaves the local row as it is.
            if (model.error == "9")
            {
                return;
            }
            // Unlike UpdateLocalDBWithApp, this is scoped to the current org and does not change
            // subversion; orgid is set to the same value it is filtered by.
            string sql = string.Format("update SubSoftInfo set subname='{0}',orgid='{1}', productshowname='{2}',productPresent='{3}',productSize='{4}',isenable='{5}',productRelation='{6}',parameter='{7}',closeProcess='{8}',productIcon='{9}' where clientid='{10}' and orgid='{11}'", SqlText(model.productName), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID), SqlText(model.productShowName), SqlText(model.productPresent), SqlText(model.productSize), SqlText(model.isEnable), SqlText(model.productRelation), SqlText(model.parameter), SqlText(model.closeProcess), SqlText(model.ProductIconUrl), SqlText(model.productId), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql);
        }


        /// <summary>
        /// 从本地数据库中删除应用信息
        /// </summary>
        /// <param name="appid"></param>
        public static void DelAppInfoFromLocalDB(string appid)
        {
            // Only the current org's T_OrgApp row is removed; SubSoftInfo and other orgs' rows
            // stay in place.
            string sql = string.Format("delete from T_OrgApp where AppID='{0}' and OrgID='{1}'", SqlText(appid), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 更新本地数据库用户操作数据
        /// </summary>
        /// <param name="appid"></param>
        public static void UpdateUserActionToLocalDB(string appid,int flag)
        {
            string sql = string.Empty;

            // Flag is an int, so it is formatted without SqlText; rows are counted per (ClientID,
            // OrgID, Flag).
            string querysql = string.Format("select Num FROM UserAction where ClientID='{0}' and OrgID='{1}' and Flag='{2}'", SqlText(appid), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID),flag);
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(querysql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The unboxing cast needs the provider to return Num as a boxed Int32, otherwise
                // InvalidCastException is thrown.
                int num = (int)(ds.Tables[0].Rows[0]["Num"]);
                num++;
                // Example: a stored count of 3 is written back as 4; with no row the insert below
                // starts the count at 1.
                sql = string.Format("update UserAction set Num='{0}' where ClientID='{1}' and OrgID='{2}' and Flag='{3}'", num, SqlText(appid), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID), flag);
            }
            else
            {
                sql = string.Format("insert into UserAction(OrgID,ClientID,Num,Flag) values('{0}','{1}','{2}','{3}')", SqlText(UserAndSoftInfo.loginReturnInfo.ORGID), SqlText(appid), 1, flag);
            }
            GlobalManager.instance.GetLocalDAL().ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 从本地数据库中查询应用操作行为数据
        /// </summary>
        /// <returns></returns>
        public static List<LocalUserActionModel> GetUserActionFromLocalDB(int flag)
        {
            List<LocalUserActionModel> ulist = new List<LocalUserActionModel>();
            // Returns an empty list, never null, when the org has no rows for this flag.
            string querysql = string.Format("select ClientID,Num FROM UserAction where OrgID='{0}' and Flag='{1}'", SqlText(UserAndSoftInfo.loginReturnInfo.ORGID),flag);
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(querysql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // A NULL ClientID becomes a null string here, while Num uses an unboxing cast
                    // and needs an Int32 value.
                    string clientid = row["ClientID"] as string;
                    int num =(int)row["Num"];

                    LocalUserActionModel m = new LocalUserActionModel();
                    // OrgID is taken from the login rather than the row, which is the same value
                    // because the query filters on it.
                    m.OrgID = UserAndSoftInfo.loginReturnInfo.ORGID;
                    m.ClientID = clientid;
                    m.Num = num;
                    m.Flag = flag;

                    ulist.Add(m);
                }
            }
            return ulist;
        }

        /// <summary>
        /// 获取应用演示次数列表
        /// </summary>
        /// <returns></returns>
        public static List<AppTryLogModel> GetAppTryLogList(string appid)
        {
            // The request values are joined into the query string as given, without URL encoding.
            string url = string.Format("{0}?nsrsbh={1}&productId={2}&orgID={3}", GlobalManager.instance.GetServerUrl("AppTryLog"), UserAndSoftInfo.loginReturnInfo.TAXPAYERID, appid, UserAndSoftInfo.loginReturnInfo.ORGID);
            AppTryLogResponseModel rm = JsonConvert.DeserializeObject<AppTryLogResponseModel>(NetRequestHelper.GetNetRequest(url));
            if (rm != null && rm.list != null)
            {
                // Items are numbered from 1 in server order, e.g. three entries get idx 1, 2 and
                // 3.
                int idx = 1;
                foreach (AppTryLogModel m in rm.list)
                {
                    m.idx = idx;
                    idx++;
                }
                return rm.list;
            }
            // Null, rather than an empty list, signals that the response or its list was missing.
            return null;
        }

        /// <summary>
        /// Sends a trial-use request for the app, built from the current login, this machine's
        /// address and the main program version recorded in SubSoftInfo.
        /// </summary>
        public static tiripPackage AppTry(string appid)
        {
            string url = GlobalManager.instance.GetServerUrl("ServerUri");

            AppTryRequestInfo rm = new AppTryRequestInfo();
            rm.TAXPAYERID = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
            rm.ORGID = UserAndSoftInfo.loginReturnInfo.ORGID;
            rm.PRODUCTID = appid;
            rm.USERNAME = UserAndSoftInfo.loginReturnInfo.USER_NAME;
            rm.USERTYPE = UserAndSoftInfo.loginReturnInfo.isIndividualUser ? 0.ToString() : 1.ToString();
            rm.IP = NetWorkHelper.GetAddressIP();

            // Throws if SubSoftInfo has no DALMEVIA_iManager row and the lookup returns null.
            string ver = SystemBLL.Instance().GetSubSoftInfoByName("DALMEVIA_iManager").subVersion;
            rm.CLIENTVERSION = ver;

            // The request object is passed to SendEncryptRequest with the operation name given as
            // the second argument, and its tiripPackage result is returned to the caller
            // unchanged.
            return NetRequestHelper.SendEncryptRequest<AppTryRequestInfo>(url, "ZXTFPGL_SQRJSYJC", rm);
        }

        /// <summary>
        /// 获取应用服务商
        /// </summary>
        /// <param name="clickType"></param>
        /// <param name="netstatus"></param>
        /// <returns></returns>
        public static FacilitatorModel GetAppFacilitator(string clickType, out string netstatus)
        {
            // Serializes to a JSON object with a single clickType property, which is then signed
            // by SystemHelper.getSign before sending.
            var requestdata = new { clickType = clickType };//由于点击了服务商， 发送数据给服务器记录点击次数。
            // The final argument of 10000 is passed as a timeout in milliseconds to SendRequest.
            ReturnDataModelNew result = NetRequestHelper.SendRequest("getFacilitatorList", SystemHelper.getSign(JsonConvert.SerializeObject(requestdata)), 10000);
            if (result.status == "200" && !string.IsNullOrEmpty((result.data).ToString()))
            {
                // netstatus reports the network outcome only: a status of 200 with an empty list
                // still gives netok with a null return.
                netstatus = "netok";
                //将返回值转换为对象
                List<FacilitatorModel> myList = JsonConvert.DeserializeObject<List<FacilitatorModel>>((result.data).ToString());
                if (myList != null && myList.Count > 0)
                {
                    // Only the first facilitator in the returned list is used; any others are
                    // ignored.
                    return myList[0];
                }
            }
            else
            {
                netstatus = "neterror";
            }
            return null;
        }

        /// <summary>
        /// 获取最后一次登陆账套ID
        /// </summary>
        /// <returns></returns>
        public static  void GetLastLoginTaxID(out string taxid,out string orgid)
        {
            taxid = "";
            orgid = "";
            // Rows come back in descending FLastLoginType order, so the first row with a non-empty
            // OrgId is treated as the most recent login.
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query("select FTaxpayerID,FIsLastLogin,OrgId from S_LastLogin order by FLastLoginType desc");
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Rows with a NULL or empty OrgId are skipped, so the search moves on to the
                    // next row.
                    if (row["OrgId"].GetType() != typeof(DBNull) && !string.IsNullOrEmpty(row["OrgId"].ToString()))
                    {
                        orgid = row["OrgId"].ToString();//获取最近的一个OrgId

                        if (row["FTaxpayerID"].GetType() != typeof(DBNull))
                        {
                            taxid = row["FTaxpayerID"].ToString();//判断是否为上次登陆的账套。
                            return;
                        }
                        // When the chosen row has a NULL FTaxpayerID, the loop stops with orgid
                        // set and taxid still empty.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 应用存在其他账套下
        /// </summary>
        /// <returns></returns>
        public static bool IsOtherOrgUseApp(string appid)
        {
            List<string> orglist = new List<string>();
            // True when any org other than the current login's org has a T_OrgApp row for this
            // app.
            string sql = string.Format("select OrgID from T_OrgApp where AppID='{0}' and orgid<>'{1}'", SqlText(appid), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as the overload above, also returning the AppVer of the first matching row;
        /// with no ORDER BY, which org's version that is depends on the provider.
        /// </summary>
        public static bool IsOtherOrgUseApp(string appid, out string ver)
        {
            List<string> orglist = new List<string>();
            ver = "";
            string sql = string.Format("select OrgID,AppVer from T_OrgApp where AppID='{0}' and orgid<>'{1}'", SqlText(appid), SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
            if (ds != null && ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];

                //获取版本号
                if (dt.Rows.Count > 0)
                {
                    ver = dt.Rows[0]["AppVer"].ToString();
                    return true;
                }
            }
            return false;
        }

        #region 获取本地区域编码

        /// <summary>
        /// 获取区域二级编码
        /// </summary>
        /// <returns></returns>
        public static string GetLevel2AreaCode()
        {
            // Null is returned both when nobody is logged in and when no area matches, so callers
            // cannot tell these cases apart.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return null;
            }
            if (UserAndSoftInfo.companyInfo == null)
            {
                return null;
            }
            // Picks the first area whose parent code equals the string "000000"; a null areaList
            // would make Where throw ArgumentNullException.
            List<AreaInfo> arealist = UserAndSoftInfo.companyInfo.areaList.Where(m => m.pAreaCode == "000000").ToList();
            if (arealist != null && arealist.Count > 0)
            {
                return arealist[0].areaCode;
            }
            return null;
        }

        #endregion


        /// <summary>
        /// 静默强制安装应用
        /// </summary>
        /// <param name="appid"></param>
        /// <returns></returns>
        public static bool SetupAppForceSilent(string appid)
        {
            // Needs AppStoreServerRoleInfo to hold the app's server info beforehand; no server
            // lookup happens here.
            if (!AppStoreServerRoleInfo.ContainsKey(appid))
            {
                return false;
            }
            AppServerInfoModel model = AppStoreServerRoleInfo[appid];
            if (string.IsNullOrEmpty(model.productInstallPath))
            {
                LogHelper.WriteLog("静默强制后台安装应用时失败，服务端返回的安装路径为空：" + appid);
                return false;
            }
            AppDownloadBLL dbll = new AppDownloadBLL(model.productId, model.productInstallUrl, model.productMd5);
            // The download must report OK before setup starts; any other result returns false and
            // leaves the local tables as they were.
            if (dbll.StartDownLoad(false) == ResultTypeEnum.OK)
            {
                AppSetupBLL sbll = new AppSetupBLL(model.productId, model.productInstallPath);
                string sr = sbll.StartSetup();
                // Setup reports success as the string "1"; any other value returns false without
                // recording the app.
                if (sr == "1")
                {
                    // Updates the SubSoftInfo row if this org already has one, otherwise inserts
                    // it, so the record ends up matching the installed version.
                    if (AppBLL.IsUseAppForOrg(UserAndSoftInfo.loginReturnInfo.ORGID, model.productId))
                    {
                        AppBLL.UpdateLocalDBWithApp(model);
                    }
                    else
                    {
                        AppBLL.AddAppInfoToLocalDB(model);
                    }

                    //上传应用信息到服务器
                    AppBLL.UploadOrgidAppToServer(model.productId,model.productName,model.productShowName,model.productVersion);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取主程序版本
        /// </summary>
        /// <returns></returns>
        public static string GetMainAppVersionNew()
        {
            try
            {
                // The query has no org filter; the first T_OrgApp row for the main program
                // supplies the version.
                DataSet ds = GlobalManager.instance.GetLocalDAL().Query(string.Format("select AppVer from T_OrgApp where AppID='DALMEVIA_iManager'"));
                if (ds != null && ds.Tables.Count > 0)
                {
                    // An empty table makes Rows[0] throw, and the catch turns that into an empty
                    // string, as it does for any other failure.
                    return ds.Tables[0].Rows[0]["AppVer"].ToString();
                }
            }
            catch
            {
                return "";
            }
            return "";
        }

        /// <summary>
        /// 检查应用需要关联的主程序版本
        /// </summary>
        /// <param name="srmodel"></param>
        /// <returns></returns>
        public static bool CheckAppNeedPlatVer(AppServerInfoModel srmodel, out string msg)
        {
            msg = "";
            // When the local version cannot be read, mainver is empty, new Version throws, and the
            // catch logs and lets the check pass.
            string mainver = GetMainAppVersionNew();
            // An empty or "0" platform version means the app has no minimum requirement and always
            // passes.
            if (!string.IsNullOrEmpty(srmodel.platformVersion) && srmodel.platformVersion != "0")
            {
                try
                {
                    Version vmain = new Version(mainver);
                    Version v = new Version(srmodel.platformVersion);
                    // Compares component by component: main 1.5.0 against required 1.6 fails with
                    // the message. An omitted component counts as -1, so 1.6 is less than 1.6.0.
                    if (vmain < v)
                    {
                        msg = "e企简税平台版本过低，请升级到最新版本。";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("应用升级时，判断关联平台最低版本时异常", ex);
                }
            }
            return true;
        }

        /// <summary>
        /// 检查应用需要关联的主程序版本
        /// </summary>
        /// <param name="needPlatVer"></param>
        /// <returns></returns>
        public static bool CheckAppNeedPlatVerNew(string needPlatVer, out string msg)
        {
            msg = "";
            // Same check as CheckAppNeedPlatVer, taking the required version directly instead of
            // from a server model.
            string mainver = GetMainAppVersionNew();
            if (!string.IsNullOrEmpty(needPlatVer) && needPlatVer != "0")
            {
                try
                {
                    Version vmain = new Version(mainver);
                    Version v = new Version(needPlatVer);
                    if (vmain < v)
                    {
                        msg = "e企简税平台版本过低，请升级到最新版本。";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("应用升级时，判断关联平台最低版本时异常", ex);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取orgid的所有应用信息（建议开机异步执行此函数）
        /// </summary>
        public static void GetOrgIDAppListToLocalDB()
        {
            // Without a login or an org id nothing is uploaded or fetched.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                return;
            }

            //先把本地主程序的版本号和升级程序的版本号上传到服务端
            AppBLL.UploadOrgidMainAppAndUpdateAppToServer();

            //从服务器获取当前操作系统的应用列表
            GetOSystem gos = new GetOSystem();
            // The list is requested for the current org and this operating system's name; a
            // missing response or list ends the sync with no local change.
            OrgAppInfoList oai = JsonConvert.DeserializeObject<OrgAppInfoList>(NetRequestHelper.GetNetRequest(string.Format("{0}?orgId={1}&operatingSystem={2}", GlobalManager.instance.GetServerUrl("getClientSoftwareInfo"), UserAndSoftInfo.loginReturnInfo.ORGID, gos.GetOSystemName())));
            if (oai == null || oai.list == null)
            {
                return;
            }


            ArrayList sqlAL = new ArrayList();
            string sql = "";
            // Each server entry not yet recorded for its org is turned into one insert statement;
            // existing rows are never changed by this loop.
            foreach (Model.OrgAppInfo ainfo in oai.list)
            {
                //进销存主程序上传版本很混乱导致数据错误
                if (ainfo.clientId == "DALMEVIA_Update" || ainfo.clientId == "DALMEVIA_iManager")
                {
                    continue;
                }
                sql = string.Format("select clientid FROM subsoftinfo where clientid='{0}' and orgid='{1}'", SqlText(ainfo.clientId), SqlText(ainfo.orgId));
                // Existence is checked before any insert runs, so two server entries with the same
                // clientId and orgId would both produce an insert.
                DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
                if (ds == null || ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0)
                {
                    string ainfoVersion = ainfo.clientVersion;

                    //获取本地应用版本
                    //由于应用此前可能存在此企业app列表里没能查询到的情况（退出登陆后回来不能查询到应用信息，登陆后失败显示按钮灰显。
                    sql = string.Format("select subversion from SubSoftInfo where clientid='{0}'", SqlText(ainfo.clientId));
                    DataSet ds1 = GlobalManager.instance.GetLocalDAL().Query(sql);
                    if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 0)
                    {
                        string localsubVersion = ds1.Tables[0].Rows[0]["subversion"].ToString();
                        // A version that cannot be parsed as a Version is compared as plain text
                        // instead, so one bad version does not abort the whole sync.
                        Version vservice, vlocal;
                        // Example: server 1.2.0 and local 1.2.0 are equal and nothing is uploaded;
                        // server 1.2.0 and local 1.2 differ, so the local version is sent to the
                        // server.
                        bool versionDiffers = Version.TryParse(ainfoVersion, out vservice) && Version.TryParse(localsubVersion, out vlocal) ? vservice != vlocal : ainfoVersion != localsubVersion;
                        if (versionDiffers)
                        {
                            //更新版本号到数据库
                            UploadOrgidAppToServer(ainfo.clientId, ainfo.clientName, ainfo.clientShowName, localsubVersion);
                        }
                        // When a local row exists, the local version is always the one written,
                        // even when it matches the server.
                        ainfoVersion = localsubVersion;
                    }

                    sql = "";
                    // Entries that come with product details also fill size, install path, enable
                    // flag, parameters, close-process and icon; others get only the basic columns.
                    if (ainfo.product != null)
                    {
                        sql = string.Format("insert into subsoftinfo(clientid,subname,productShowName,subversion,orgid,taxid,productSize,PRODUCT_INSTALLPATH,isenable,parameter,closeProcess,productIcon) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}')", SqlText(ainfo.clientId), SqlText(ainfo.clientName), SqlText(ainfo.clientShowName), SqlText(ainfoVersion), SqlText(ainfo.orgId), SqlText(ainfo.taxpayerID), SqlText(ainfo.product.productSize), SqlText(ainfo.product.productInstallPath), SqlText(ainfo.product.isEnable), SqlText(ainfo.product.parameter), SqlText(ainfo.product.closeProcess), SqlText(ainfo.product.productIcon));
                    }
                    else
                    {
                        sql = string.Format("insert into subsoftinfo(clientid,subname,productShowName,subversion,orgid,taxid) values('{0}','{1}','{2}','{3}','{4}','{5}')", SqlText(ainfo.clientId), SqlText(ainfo.clientName), SqlText(ainfo.clientShowName), SqlText(ainfoVersion), SqlText(ainfo.orgId), SqlText(ainfo.taxpayerID));
                    }
                    sqlAL.Add(sql);
                }
            }

            // All inserts run together in one ExecuteSqlTran call after the loop; an empty list
            // still reaches the call.
            GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(sqlAL);
        }


        /// <summary>
        /// 上传orgid的应用信息
        /// </summary>
        public static void UploadOrgidAppToServer(string appid,string appname,string showname,string appver)
        {
            // Reports one app version for the current login's org; the login is read outside the
            // try, so only the network send is guarded.
            DataLog.WriteLog(string.Format("上传安装应用：{0}  {1}", appid, appver));

            GetOSystem gos = new GetOSystem();
            UploadOrgAppInfoRequest uoair = new UploadOrgAppInfoRequest();
            uoair.orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
            uoair.operatingSystem = gos.GetOSystemName();
            UploadOrgAppInfo u = new UploadOrgAppInfo();
            u.clientId = appid;
            u.clientName = appname;
            u.clientShowName = showname;
            u.clientVersion = appver;
            uoair.clientSofts.Add(u);
            string data = JsonConvert.SerializeObject(uoair);

            try
            {
                // The send waits up to 10 * 1000 ms; any exception is dropped, so callers learn
                // nothing of the outcome beyond the log line.
                string retdata = NetRequestHelper.SendPostRequest(GlobalManager.instance.GetServerUrl("uploadClientSoftwareInfo"), data, 10 * 1000);

                DataLog.WriteLog(string.Format("上传安装应用结果：{0}", retdata));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 上传orgid的应用信息
        /// </summary>
        public static void UploadOrgidAppToServer(string appid, string appname, string showname, string appver,string orgid)
        {
            // Same request as the overload above, but for an explicitly given org and without
            // logging.
            GetOSystem gos = new GetOSystem();
            UploadOrgAppInfoRequest uoair = new UploadOrgAppInfoRequest();
            uoair.orgId = orgid;
            uoair.operatingSystem = gos.GetOSystemName();
            UploadOrgAppInfo u = new UploadOrgAppInfo();
            u.clientId = appid;
            u.clientName = appname;
            u.clientShowName = showname;
            u.clientVersion = appver;
            uoair.clientSofts.Add(u);
            string data = JsonConvert.SerializeObject(uoair);

            try
            {
                NetRequestHelper.SendPostRequest(GlobalManager.instance.GetServerUrl("uploadClientSoftwareInfo"), data, 10 * 1000);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Reports the same app version once for every distinct non-empty orgid that has the app in
        /// SubSoftInfo.
        /// </summary>
        public static void UploadAllOrgidAppToServer(string appid,string appname,string showname,string appver)
        {
            GetOSystem gos = new GetOSystem();
            string sql = string.Format("select distinct(orgid) from SubSoftInfo where clientid='{0}'", SqlText(appid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (row["orgid"].GetType() != typeof(DBNull))
                    {
                        string orgid = row["orgid"].ToString();
                        if (!string.IsNullOrEmpty(orgid))
                        {
                            UploadOrgAppInfoRequest uoair = new UploadOrgAppInfoRequest();
                            uoair.orgId = orgid;
                            uoair.operatingSystem = gos.GetOSystemName();
                            UploadOrgAppInfo u = new UploadOrgAppInfo();
                            u.clientId = appid;
                            u.clientName = appname;
                            u.clientShowName = showname;
                            u.clientVersion = appver;
                            uoair.clientSofts.Add(u);
                            string data = JsonConvert.SerializeObject(uoair);

                            // Each org is sent separately, so a failure for one org does not stop
                            // the remaining uploads.
                            try
                            {
                                NetRequestHelper.SendPostRequest(GlobalManager.instance.GetServerUrl("uploadClientSoftwareInfo"), data, 10 * 1000);
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as UploadAllOrgidAppToServer, but the orgs come from T_OrgApp instead of
        /// SubSoftInfo.
        /// </summary>
        public static void UploadAllOrgidAppToServerNew(string appid, string appname, string showname, string appver)
        {
            GetOSystem gos = new GetOSystem();
            string sql = string.Format("select distinct(OrgID) from T_OrgApp where AppID='{0}'", SqlText(appid));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (row["OrgID"].GetType() != typeof(DBNull))
                    {
                        string orgid = row["OrgID"].ToString();
                        if (!string.IsNullOrEmpty(orgid))
                        {
                            UploadOrgAppInfoRequest uoair = new UploadOrgAppInfoRequest();
                            uoair.orgId = orgid;
                            uoair.operatingSystem = gos.GetOSystemName();
                            UploadOrgAppInfo u = new UploadOrgAppInfo();
                            u.clientId = appid;
                            u.clientName = appname;
                            u.clientShowName = showname;
                            u.clientVersion = appver;
                            uoair.clientSofts.Add(u);
                            string data = JsonConvert.SerializeObject(uoair);

                            try
                            {
                                NetRequestHelper.SendPostRequest(GlobalManager.instance.GetServerUrl("uploadClientSoftwareInfo"), data, 10 * 1000);
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 上传主程序和升级程序版本
        /// </summary>
        public static void UploadOrgidMainAppAndUpdateAppToServer()
        {
            // Builds one request under the current org listing every matched row; when no rows
            // match, nothing is sent.
            GetOSystem gos = new GetOSystem();

            // The OR terms are not limited by orgid, so DALMEVIA_iManager and DALMEVIA_Update rows
            // from every org are included alongside all rows of the current org.
            string sql = string.Format("select clientid,subname,productShowName,subversion from subsoftinfo where orgid='{0}'  or clientid='DALMEVIA_iManager' or clientid='DALMEVIA_Update'", SqlText(UserAndSoftInfo.loginReturnInfo.ORGID));
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                //组装报文
                UploadOrgAppInfoRequest uoair = new UploadOrgAppInfoRequest();
                uoair.orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
                uoair.operatingSystem = gos.GetOSystemName();

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    string appid = row["clientid"].ToString();
                    // A NULL column gives an empty string here, because DBNull.ToString returns an
                    // empty string.
                    string appver = row["subversion"].ToString();
                    string appname = row["subname"].ToString();
                    string showname = row["productShowName"].ToString();
                    UploadOrgAppInfo u = new UploadOrgAppInfo();
                    u.clientId = appid;
                    u.clientName = appname;
                    u.clientShowName = showname;
                    u.clientVersion = appver;
                    uoair.clientSofts.Add(u);
                }

                string data = JsonConvert.SerializeObject(uoair);
                try
                {
                    NetRequestHelper.SendPostRequest(GlobalManager.instance.GetServerUrl("uploadClientSoftwareInfo"), data, 10 * 1000);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// 上传主程序和升级程序版本
        /// </summary>
        public static void UploadOrgidMainAppAndUpdateAppToServerNew()
        {
            DataLog.WriteLog("上传主程序和升级程序版本");

            GetOSystem gos = new GetOSystem();

            //v1.5.0中旧ORGIDappList里不包含主程序和升级程序
            string sql = "select * from T_OrgApp where AppID='DALMEVIA_iManager' or AppID='DALMEVIA_Update' and OrgID='0'";
            DataSet ds = GlobalManager.instance.GetLocalDAL().Query(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                //组装报文
                UploadOrgAppInfoRequest uoair = new UploadOrgAppInfoRequest();
                // The rows may belong to other orgs, but the request is labelled with the current
                // login's org.
                uoair.orgId = UserAndSoftInfo.loginReturnInfo.ORGID;
                uoair.operatingSystem = gos.GetOSystemName();

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    string appid = row["AppID"].ToString();
                    string appver = row["AppVer"].ToString();
                    string appname = "name";
                    string showname = "showname";
                    UploadOrgAppInfo u = new UploadOrgAppInfo();
                    u.clientId = appid;
                    u.clientName = appname;
                    u.clientShowName = showname;
                    u.clientVersion = appver;
                    uoair.clientSofts.Add(u);
                }

                string data = JsonConvert.SerializeObject(uoair);
                try
                {
                    string ret = NetRequestHelper.SendPostRequest(GlobalManager.instance.GetServerUrl("uploadClientSoftwareInfo"), data, 10 * 1000);
                    DataLog.WriteLog("上传主程序和升级程序版本：" + ret);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// 删除服务端应用记录
        /// </summary>
        public static void DelOrgIDAppFromServer(string appid)
        {
            // Needs a login with an org id; without one no request is made.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(UserAndSoftInfo.loginReturnInfo.ORGID))
            {
                return;
            }
            string url = string.Format("{0}?orgId={1}&clientId={2}", GlobalManager.instance.GetServerUrl("deleteClientSoftwareInfo"), UserAndSoftInfo.loginReturnInfo.ORGID, appid);
            try
            {
                // The server's reply is not inspected, and any exception is dropped, so a failed
                // delete is silent.
                string data = NetRequestHelper.GetNetRequest(url);
            }
            catch (Exception ex)
            {

            }
        }

        #region 通过帐套信息获取应用下载榜
        /// <summary>
        /// 通过帐套信息获取应用下载榜
        /// </summary>
        private static AppDownloadRankingModel _appDownloadRankingModel = null;

        /// <summary>
        /// The first non-null result is kept for the rest of the process and returned for any
        /// orgId, including one different from the first call's.
        /// </summary>
        public static AppDownloadRankingModel GetAppDownloadRankingInfo(string orgId)
        {
            try
            {
                if (_appDownloadRankingModel != null)
                {
                    return _appDownloadRankingModel;
                }

                // When offline, null is returned without caching, so a later call tries again.
                if (NetWorkHelper.IsConnectedInternet() == false)//判断网络是否正常连接
                {
                    return null;
                }

                string postData = "orgId=" + orgId;

                // A response that deserializes to null leaves the cache empty, so the next call
                // requests again.
                _appDownloadRankingModel = JsonConvert.DeserializeObject<AppDownloadRankingModel>(NetRequestHelper.GetNetRequest(GlobalManager.instance.GetServerUrl("ProductRankingUrl"),
                    postData));
                return _appDownloadRankingModel;
            }
            catch
            {
                // Rethrowing keeps the original stack trace, so network and parsing errors reach
                // the caller.
                throw;
            }
        }
        #endregion

        #region 通过帐套信息获取应用推荐榜
        /// <summary>
        /// 通过帐套信息获取应用推荐榜
        /// </summary>
        private static AppRecommendRankingModel _appRecommendRankingModel = null;

        /// <summary>
        /// The first non-null result is cached for the rest of the process and returned for every
        /// orgId, as in GetAppDownloadRankingInfo.
        /// </summary>
        public static AppRecommendRankingModel GetAppRecommendRankingInfo(string orgId)
        {
            try
            {
                if (_appRecommendRankingModel != null)
                {
                    return _appRecommendRankingModel;
                }

                if (NetWorkHelper.IsConnectedInternet() == false)
                {
                    return null;
                }

                string postData = "orgId=" + orgId;

                // As with the download ranking, a null result is not cached and exceptions reach
                // the caller.
                _appRecommendRankingModel = JsonConvert.DeserializeObject<AppRecommendRankingModel>(NetRequestHelper.GetNetRequest(GlobalManager.instance.GetServerUrl("ProductRecommendUrl"),
                    postData));
                return _appRecommendRankingModel;
            }
            catch
            {
                throw;
            }
        }
        #endregion


        /// <summary>
        /// 获取应用的打开权限
        /// </summary>
        /// <returns></returns>
        public static AppServerInfoModel GetOpenAppRole(string appid, out string errormsg)
        {
            errormsg = "";

            //增加缓存，一次运行记录下应用权限。
            AppServerInfoModel info = AppBLLNew.GetAppOpenRoleFromCache(appid);
            if (info != null)
            {
                DataLog.WriteLog(string.Format("获取应用（{0}）打开权限， 内存中存在，返回内存中的数据", appid));
                return info;
            }
            // Without a login or an internet connection, null is returned with errormsg left
            // empty.
            if (UserAndSoftInfo.loginReturnInfo == null || NetWorkHelper.IsConnectedInternet() == false)
            {
                return null;
            }
            DataLog.WriteLog(string.Format("获取应用（{0}）打开权限， 内存中不存在，则联网查询", appid));

            //从tz_soft_infoNew表中获取最新的应用信息
            AppInfoModel model = AppBLLNew.GetMyAppInfoFromDB(appid);
            if (model == null)
            {
                return null;
            }
            UploadAppInfoModelV13 uamodel = new UploadAppInfoModelV13();
            uamodel.ClientID = appid;
            uamodel.Ver = model.LocalVer;
            uamodel.ClientName = "aaa";
            uamodel.TaxID = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
            uamodel.orgID = UserAndSoftInfo.loginReturnInfo.ORGID;
            uamodel.clientVersion = UserAndSoftInfo.loginReturnInfo.CLIENTVERSION;
            uamodel.userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
            string data = JsonConvert.SerializeObject(uamodel);
            try
            {
                // The serialized model is passed to GetNetRequest together with the URL; failures
                // here set errormsg and return null.
                AppUpdateInfoListModel umodel = JsonConvert.DeserializeObject<AppUpdateInfoListModel>(NetRequestHelper.GetNetRequest(GlobalManager.instance.GetServerUrl("openProductUpgradeBusiness"), data));
                if (umodel == null || umodel.list == null || umodel.list.Count == 0)
                {
                    return null;
                }
                // Only the first entry of the server list is used, and it is cached so later calls
                // in this process skip the server.
                AppServerInfoModel srmodel = umodel.list[0];

                AppBLLNew.AddAppOpenRoleToCache(appid, srmodel);

                // When productUpgrade is "1", the update details are also stored in memory through
                // AppBLLNew for later use.
                if (srmodel.productUpgrade == "1")
                {
                    AppBLLNew.AddUpdateInfoToMemory(appid, srmodel.productVersion, srmodel.productInstallPath, srmodel.productUpgradeUrl, srmodel.md5, srmodel.isForce, srmodel.platformVersion, srmodel.productRecord);
                }
                return srmodel;
            }
            catch (Exception ex)
            {
                errormsg = "连接服务器异常，请稍后重试。";
                return null;
            }
        }


    }
}

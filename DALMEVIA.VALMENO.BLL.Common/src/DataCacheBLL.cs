/*
 * Fills the local database cache from the server before login. It covers product records for
 * organisation apps that have no local info, plus the area list and the tax-authority list.
 * StartTask_BeforeLogin queues the three jobs on the thread pool and returns at once, so they run
 * in parallel and in no set order. The area and group jobs read the newest local UpdateTime, send
 * it with their request, and turn each returned record into a delete, update or insert statement,
 * while the app job inserts one row per returned product. Values pass through SqlValues, each job
 * hands its statements to ExecuteSqlTran together, and each job catches and logs its own errors so
 * one failure does not stop the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using RequestData = DALMEVIA.VALMENO.Framework.RequestData;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 数据缓存，BLL层
    /// </summary>
    public class DataCacheBLL
    {
        /// <summary>
        /// 登录前启动后台任务
        /// </summary>
        public static void StartTask_BeforeLogin()
        {
            // The empty first line sets this start's entries apart from earlier ones in the data
            // log.
            DataLog.WriteLog("");
            DataLog.WriteLog("------系统启动--------------------------------------");
            DataLog.WriteLog("------开启登录前的缓存任务--------------------------");
            // Action.BeginInvoke queues each job on the thread pool without waiting and no
            // EndInvoke is called, so each job's own try/catch is what records its errors.
            new Action(() => { CacheAppInfo(); }).BeginInvoke(null, null);
            new Action(() => { CacheArea(); }).BeginInvoke(null, null);
            new Action(() => { CacheGroup(); }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 缓存应用信息
        /// </summary>
        public static void CacheAppInfo()
        {
            try
            {
                DataLog.WriteLog("登录前同步缺失的应用基本信息");
                // Only apps listed in T_OrgApp but absent from t_appinfo are requested, and when
                // none are missing the method returns before any network call.
                List<AppInfoUpdateTimeS> entAppInfoList = GetNoInfoOrgAppUpdateTimeFromDB();
                if (entAppInfoList.Count == 0)
                {
                    return;
                }
                ReturnDataModel rdm = RequestDataHelper.RequestData("getProduct", entAppInfoList, 5000);
                // Rows are written only when returnCode is "0000" and content is non-empty; any
                // other answer leaves the cache unchanged without a log entry.
                if (rdm.returnCode == "0000" && !string.IsNullOrEmpty(rdm.content))
                {
                    List<AppServerInfoModel> entAppList = JsonConvert.DeserializeObject<List<AppServerInfoModel>>(rdm.content);
                    ArrayList entSqlArrList = new ArrayList();
                    foreach (AppServerInfoModel item in entAppList)
                    {
                        // Each product becomes one insert into T_AppInfo. The 28 arguments,
                        // including the type string from AppBLLNew.AppTypeInt2String, pass through
                        // SqlValues in column order and must stay aligned with the 28 columns and
                        // the placeholders {0} to {27}.
                        string strSql = string.Format("insert into T_AppInfo(AppID,AppVer,AppName,AppShowName,AppIconUrl,AppPresent,AppSetupSize,AppSetupUrl,AppSetupMD5,AppVerReleaseDate,AppInstallPath,AppDeveloper,AppIsRelation,AppRelationApps,AppIsEnable,AppCloseProcess,AppNeedPlatformMinVer,AppUpdateLog,AppThumbnails,ImageBaseUrl,chargesFlag,productType,isUpgrading,shortcutName,installationPath,registryName,isLocalInstalled,isDeleteShortcuts) values('{0}','{1}','{2}','{3}','{4}','{5}', '{6}', '{7}','{8}', '{9}', '{10}','{11}', '{12}', '{13}', '{14}','{15}', '{16}','{17}','{18}','{19}','{20}','{21}','{22}','{23}','{24}','{25}','{26}','{27}')", SqlValues(
                             item.productId, item.productVersion, item.productName, item.productShowName, item.ProductIconUrl, item.productPresent,
                             item.productSize, item.productInstallUrl, item.productMd5, item.productDate, item.productInstallPath, item.developer,
                             item.isRelation, item.productRelation, item.isEnable, item.closeProcess, item.platformVersion, item.productRecord,
                             item.productImage, item.IMAGE_BASE_URL, item.chargesFlag, AppBLLNew.AppTypeInt2String(item.productType),
                             item.isUpgrading, item.shortcutName, item.installationPath, item.registryName, item.isLocalInstalled, item.isDeleteShortcuts));
                        entSqlArrList.Add(strSql);
                    }
                    // All inserts go to ExecuteSqlTran in one call, and any exception from it or
                    // from deserialization is caught and logged below without a retry.
                    GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(entSqlArrList);
                }
            }
            catch (Exception err)
            {
                LogHelper.ErrorLog(string.Format("缓存缺失应用信息异常，方法={0}", "DataCacheBLL.CacheAppInfo"), err);
            }
        }

        /// <summary>
        /// 缓存地区信息
        /// </summary>
        private static void CacheArea()
        {
            try
            {
                DataLog.WriteLog("同步地区信息");
                string strUpdateTime = GetMaxUpdateTime("T_Area");
                // The stored time is parsed once so it can be compared with each record's
                // createTime; an UpdateTime that does not parse throws, and the whole area sync is
                // logged and skipped.
                DateTime dtUpdateTime = DateTime.Parse(strUpdateTime);
                // managerId is sent empty and updateTime carries the newest cached value, so the
                // first run against an empty T_Area sends 1900-01-01 00:00:00.
                var condition = new { managerId = "", updateTime = strUpdateTime };
                RequestData.ReturnDataModelNew rdmNew = NetRequestHelper.SendRequest("getAreaList", SystemHelper.getSign(JsonConvert.SerializeObject(condition)), 10000);
                // Records are applied only when status is "200" and data is non-empty; a null data
                // makes ToString throw, and the outer catch logs it.
                if (rdmNew.status == "200" && !string.IsNullOrEmpty(rdmNew.data.ToString()))
                {
                    List<AreaCacheModel> entACM = JsonConvert.DeserializeObject<List<AreaCacheModel>>(rdmNew.data.ToString());
                    ArrayList entSqlArrList = new ArrayList();
                    foreach (var item in entACM)
                    {
                        // An isValidate of "0" deletes by area code, "1" updates or inserts, and
                        // any other value skips the record.
                        if (item.isValidate == "0")//删除
                        {
                            entSqlArrList.Add(string.Format("delete from T_Area where AreaCode='{0}'", SqlValues(item.areaCode)));
                        }
                        else if (item.isValidate == "1")
                        {
                            // A record whose createDate is at or before the last sync time is
                            // updated when it exists locally. For example, with a last sync of
                            // 2020-05-01 00:00:00, a record created on 2020-04-30 is updated while
                            // one created on 2020-05-02, or one deleted here while it was invalid,
                            // is inserted. A null createDate makes DateTime.Parse throw and ends
                            // the whole sync.
                            DateTime createTime = DateTime.Parse(item.createTime);
                            if (dtUpdateTime >= createTime && GlobalManager.instance.GetLocalDAL().ExecuteDataRow("select AreaCode from T_Area where AreaCode=@AreaCode",
                                new System.Data.IDataParameter[] { new System.Data.SQLite.SQLiteParameter("@AreaCode", item.areaCode) }) != null)//修改
                            {
                                // Both the update and the insert write the server's updateTime
                                // into UpdateTime, which the next GetMaxUpdateTime reads as the
                                // start point of the following sync. Null fields become empty
                                // strings and IsValidate is forced to '1'.
                                entSqlArrList.Add(string.Format("update T_Area set AreaName='{0}',PAreaCode='{1}',AreaShortName='{2}',CreateUser='{3}',UpdateUser='{4}',IsValidate='1',CreateTime='{5}',UpdateTime='{6}' where AreaCode='{7}'", SqlValues(
                                    item.areaName == null ? "" : item.areaName,
                                    item.areaSuperCode == null ? "" : item.areaSuperCode,
                                    item.areaShortName == null ? "" : item.areaShortName,
                                    item.createUser == null ? "" : item.createUser,
                                    item.updateUser == null ? "" : item.updateUser,
                                    item.createTime == null ? "" : item.createTime,
                                    item.updateTime == null ? "" : item.updateTime,
                                    item.areaCode == null ? "" : item.areaCode)));
                            }
                            else//新增
                            {
                                entSqlArrList.Add(string.Format("insert into T_Area(AreaCode,AreaName,PAreaCode,AreaShortName,CreateUser,UpdateUser,IsValidate,CreateTime,UpdateTime) values('{0}','{1}','{2}','{3}','{4}','{5}','1','{6}','{7}')", SqlValues(
                                    item.areaCode == null ? "" : item.areaCode,
                                    item.areaName == null ? "" : item.areaName,
                                    item.areaSuperCode == null ? "" : item.areaSuperCode,
                                    item.areaShortName == null ? "" : item.areaShortName,
                                    item.createUser == null ? "" : item.createUser,
                                    item.updateUser == null ? "" : item.updateUser,
                                    item.createTime == null ? "" : item.createTime,
                                    item.updateTime == null ? "" : item.updateTime)));
                            }
                        }
                    }
                    // Nothing is run when the server list was empty or every record had an unknown
                    // isValidate.
                    if (entSqlArrList.Count > 0)
                    {
                        GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(entSqlArrList);
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.ErrorLog(string.Format("缓存地区信息异常，方法={0}", "DataCacheBLL.CacheArea"), err);
            }
        }

        /// <summary>
        /// 缓存机关数据
        /// </summary>
        private static void CacheGroup()
        {
            try
            {
                DataLog.WriteLog("同步税务机关信息");
                // Follows the same steps as CacheArea, using T_Group and the getGroupList request,
                // with records keyed by groupId.
                string strUpdateTime = GetMaxUpdateTime("T_Group");
                DateTime dtUpdateTime = DateTime.Parse(strUpdateTime);
                var condition = new { managerId = "", updateTime = strUpdateTime };
                RequestData.ReturnDataModelNew rdmNew = NetRequestHelper.SendRequest("getGroupList", SystemHelper.getSign(JsonConvert.SerializeObject(condition)), 10000);
                if (rdmNew.status == "200" && !string.IsNullOrEmpty(rdmNew.data.ToString()))
                {
                    List<GroupCacheModel> entACM = JsonConvert.DeserializeObject<List<GroupCacheModel>>(rdmNew.data.ToString());
                    ArrayList entSqlArrList = new ArrayList();
                    foreach (var item in entACM)
                    {
                        if (item.isValidate == "0")//删除
                        {
                            entSqlArrList.Add(string.Format("delete from T_Group where groupId='{0}'", SqlValues(item.groupId)));
                        }
                        else if (item.isValidate == "1")
                        {
                            // The same createDate rule as for areas: at or before the last sync
                            // time and present locally means update, otherwise insert.
                            DateTime createTime = DateTime.Parse(item.createTime);
                            if (dtUpdateTime >= createTime && GlobalManager.instance.GetLocalDAL().ExecuteDataRow("select GroupID from T_Group where GroupID=@GroupID",
                                new System.Data.IDataParameter[] { new System.Data.SQLite.SQLiteParameter("@GroupID", item.groupId) }) != null)//修改
                            {
                                // The update writes every column except GroupID and forces
                                // IsValidate to '1', turning null fields into empty strings.
                                entSqlArrList.Add(string.Format("update T_Group set GroupNum='{0}',GroupName='{1}',GroupType='{2}',GroupShort='{3}',PGroupID='{4}',AreaCode='{5}',CreateUser='{6}',UpdateUser='{7}',IsValidate='1',CreateTime='{8}',UpdateTime='{9}' where GroupID='{10}'", SqlValues(
                                    item.groupNum == null ? "" : item.groupNum,
                                    item.groupName == null ? "" : item.groupName,
                                    item.groupType == null ? "" : item.groupType,
                                    item.groupShort == null ? "" : item.groupShort,
                                    item.groupParent == null ? "" : item.groupParent,
                                    item.areaCode == null ? "" : item.areaCode,
                                    item.createUser == null ? "" : item.createUser,
                                    item.updateUser == null ? "" : item.updateUser,
                                    item.createTime == null ? "" : item.createTime,
                                    item.updateTime == null ? "" : item.updateTime,
                                    item.groupId == null ? "" : item.groupId)));
                            }
                            else//新增
                            {
                                entSqlArrList.Add(string.Format("insert into T_Group(GroupID,GroupNum,GroupName,GroupType,GroupShort,PGroupID,AreaCode,CreateUser,UpdateUser,IsValidate,CreateTime,UpdateTime) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','1','{9}','{10}')", SqlValues(
                                    item.groupId == null ? "" : item.groupId,
                                    item.groupNum == null ? "" : item.groupNum,
                                    item.groupName == null ? "" : item.groupName,
                                    item.groupType == null ? "" : item.groupType,
                                    item.groupShort == null ? "" : item.groupShort,
                                    item.groupParent == null ? "" : item.groupParent,
                                    item.areaCode == null ? "" : item.areaCode,
                                    item.createUser == null ? "" : item.createUser,
                                    item.updateUser == null ? "" : item.updateUser,
                                    item.createTime == null ? "" : item.createTime,
                                    item.updateTime == null ? "" : item.updateTime)));
                            }
                        }
                    }
                    // The list goes to ExecuteSqlTran even when it holds no statements.
                    GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(entSqlArrList);
                }
            }
            catch (Exception err)
            {
                LogHelper.ErrorLog(string.Format("缓存税务机关异常，方法={0}", "DataCacheBLL.CacheGroup"), err);
            }
        }

        #region 辅助方法
        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static object[] SqlValues(params object[] values)
        {
            object[] result = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = values[i] == null ? null : values[i].ToString().Replace("'", "''");
            }
            return result;
        }

        /// <summary>
        /// 缓存的数据的最后的更新时间
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private static string GetMaxUpdateTime(string tableName)
        {
            // Running max over an empty table, or over one whose UpdateTime values are all null,
            // still returns one row holding DBNull, which falls through to the 1900 default.
            System.Data.DataSet ds = GlobalManager.instance.GetLocalDAL().Query(string.Format("select max(UpdateTime) ut from {0}", tableName));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object obj = ds.Tables[0].Rows[0][0];
                // An empty string is handled the same way as DBNull, so a table with no usable
                // UpdateTime is synced from 1900-01-01 00:00:00.
                if (obj.GetType() != typeof(System.DBNull))//存在已缓存数据
                {
                    string strUpdateTime = obj.ToString();
                    if (string.IsNullOrEmpty(strUpdateTime))
                    {
                        return "1900-01-01 00:00:00";
                    }
                    else
                    {
                        return strUpdateTime;
                    }
                }
            }
            return "1900-01-01 00:00:00";
        }

        /// <summary>
        /// 获取旧的应用数据本地版本信息
        /// </summary>
        /// <returns></returns>
        private static List<AppInfoUpdateTimeS> GetNoInfoOrgAppUpdateTimeFromDB()
        {
            List<AppInfoUpdateTimeS> entList = new List<AppInfoUpdateTimeS>();
            // UpdateTime is a fixed literal in this query, so every item gets productDate
            // 1900-01-01 00:00:01 and the DBNull branch below never occurs here.
            string strSql = "select AppID,AppVer,'1900-01-01 00:00:01' UpdateTime from T_OrgApp where appid not in (select appid from t_appinfo)";
            System.Data.DataSet vDs = GlobalManager.instance.GetLocalDAL().Query(strSql);
            if (vDs != null && vDs.Tables.Count > 0 && vDs.Tables[0].Rows.Count > 0)
            {
                // T_OrgApp may list an app more than once, and only the first row for each AppID
                // is kept. For example, with rows A 1.0 then A 2.0, the request carries A with
                // version 1.0.
                List<string> entCheckList = new List<string>();
                foreach (System.Data.DataRow dr in vDs.Tables[0].Rows)
                {
                    string appid = dr["AppID"].ToString();
                    if (!entCheckList.Contains(appid))
                    {
                        entCheckList.Add(appid);
                        AppInfoUpdateTimeS item = new AppInfoUpdateTimeS();
                        item.productId = appid;
                        item.productVersion = dr["AppVer"].ToString();
                        if (dr["UpdateTime"].GetType() != typeof(System.DBNull))
                        {
                            item.productDate = dr["UpdateTime"].ToString();
                        }
                        else
                        {
                            item.productDate = "1900-01-01 00:00:01";
                        }
                        entList.Add(item);
                    }
                }
            }
            return entList;
        }

        /// <summary>
        /// Builds the same kind of list from UserAction client ids that are missing from t_appinfo,
        /// with every version set to 1.0. Unlike the org-app query, any exception here returns the
        /// items gathered so far instead of propagating.
        /// </summary>
        private static List<AppInfoUpdateTimeS> GetNoInfoUserActionAppUpdateTimeFromDB()
        {
            List<AppInfoUpdateTimeS> entList = new List<AppInfoUpdateTimeS>();
            try
            {
                string strSql = "select ClientID AppID,'1.0' AppVer,'1900-01-01 00:00:01' UpdateTime from UserAction where ClientID not in (select appid from t_appinfo)";
                System.Data.DataSet vDs = GlobalManager.instance.GetLocalDAL().Query(strSql);
                if (vDs != null && vDs.Tables.Count > 0 && vDs.Tables[0].Rows.Count > 0)
                {
                    List<string> entCheckList = new List<string>();
                    foreach (System.Data.DataRow dr in vDs.Tables[0].Rows)
                    {
                        string appid = dr["AppID"].ToString();
                        if (!entCheckList.Contains(appid))
                        {
                            entCheckList.Add(appid);
                            AppInfoUpdateTimeS item = new AppInfoUpdateTimeS();
                            item.productId = appid;
                            item.productVersion = dr["AppVer"].ToString();
                            if (dr["UpdateTime"].GetType() != typeof(System.DBNull))
                            {
                                item.productDate = dr["UpdateTime"].ToString();
                            }
                            else
                            {
                                item.productDate = "1900-01-01 00:00:01";
                            }
                            entList.Add(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return entList;
            }
            return entList;
        }
        #endregion
    }
}

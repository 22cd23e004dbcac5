/*
 * Supplies tax information grouped into columns, click counting, and a user's tax-label
 * subscriptions. Online requests send userId, userType and an area code that are derived from the
 * login state. AddLocalTaxConsultingInfo fetches the current data and rewrites the local
 * Information rows for one area. GetLocalTaxConsultingInfo rebuilds the same response shape from
 * those rows, grouping them by columnName. When the current area has no rows, it falls back to
 * rows stored under an empty area code. The label methods return null without a login and send no
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.Framework.ClassLib;
using System.Data.SQLite;
using System.Data;
using DALMEVIA.DAL;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class MainWinBLL
    {
        /// <summary>
        /// 获取财税资讯信息
        /// </summary>
        public static TaxConsultingInfoModel GetTaxConsultingInfo()
        {
            string userId = string.Empty;
            string userType = string.Empty;
            string areaCode = string.Empty;
            // Logged in: identity comes from the login, and the area follows the
            // company-then-login precedence.
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
                // userType is "0" for an individual user and "1" otherwise.
                userType = UserAndSoftInfo.loginReturnInfo.isIndividualUser ? (0).ToString() : (1).ToString();
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    areaCode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }
            }
            else
            {
                // Not logged in: userId comes from the saved last-user config and userType is left
                // empty.
                userId = GlobalManager.instance.GetLastUserInfoConfig("userId");
                userType = "";
                areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
                if (string.IsNullOrEmpty(areaCode))
                {
                    areaCode = "";
                }
            }


            // For example, user U1, an individual, in area A1 gives
            // "userId=U1&userType=0&areaCode=A1".
            string para = string.Format("userId={0}&userType={1}&areaCode={2}", userId, userType, areaCode);
            try
            {
                // HttpGet receives the service URL and the parameter string separately; the JSON
                // reply is deserialized into the model.
                TaxConsultingInfoModel im = JsonConvert.DeserializeObject<TaxConsultingInfoModel>(NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetTaxConsultingInfo"), para));
                return im;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取本地的财税资讯信息
        /// </summary>
        public static TaxConsultingInfoModel GetLocalTaxConsultingInfo()
        {
            // Uses the same area precedence as GetTaxConsultingInfo, with an empty-string default
            // when not logged in.
            string areaCode = string.Empty;
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    areaCode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }
            }
            else
            {
                areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
                if (string.IsNullOrEmpty(areaCode))
                {
                    areaCode = "";
                }
            }

            //返回实体
            TaxConsultingInfoModel result = new TaxConsultingInfoModel();

            //获取columnName
            string cmdText1 = "select columnName from Information  where areaCode='" + EscapeSqlText(areaCode) + "' group by columnName";
            // A single data-access instance serves all the queries below.
            IDAL dal = GlobalManager.instance.GetLocalDAL();
            // GROUP BY yields one TaxColumn per distinct columnName, each with only columnName
            // filled at this point.
            IList<TaxColumn> columnList = dal.Query(cmdText1).PutAll<TaxColumn>();
            // If the area has no cached rows, areaCode is reset to empty and the query is
            // repeated, so rows stored under an empty area act as the fallback. The reset value
            // also drives the per-column queries below.
            if (columnList.Count == 0)
            {
                areaCode = "";
                cmdText1 = "select columnName from Information  where areaCode='" + EscapeSqlText(areaCode) + "' group by columnName";
                columnList = dal.Query(cmdText1).PutAll<TaxColumn>();
            }
            // Runs one query per column to load its Information rows; for example, three columns
            // cost three extra queries.
            foreach(TaxColumn column in columnList.ToList())
            {
                //获取根据columnName获取对应的Information数据
                string cmdText2 = "select * from Information  where areaCode='" + EscapeSqlText(areaCode) + "' and columnName ='"+ EscapeSqlText(column.columnName) +"'";
                IList<Consulting> informationtList = dal.Query(cmdText2).PutAll<Consulting>();
                if (informationtList != null)
                {
                    // Attaches the rows as column.information; a null result leaves the column
                    // without items.
                    column.information = informationtList.ToList();
                }
            }
            // SUCCESS is always set, so callers treat the local result as successful even when no
            // columns were found.
            result.SUCCESS = "获取成功";
            result.data = columnList.ToList();
            
            return result;
            
        }

        /// <summary>
        /// Fetches tax information for the current user and area, then replaces the local
        /// Information rows for that area. Without a login, the saved area is used, defaulting to
        /// "110" when none is saved, and userId and userType stay empty. A null response leaves the
        /// local rows as they were.
        /// </summary>
        public static void AddLocalTaxConsultingInfo()
        {                        
            string userId = string.Empty;
            string userType = string.Empty;
            string areaCode = string.Empty;
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
                userType = UserAndSoftInfo.loginReturnInfo.isIndividualUser ? "0" : "1";
                if (!string.IsNullOrEmpty(UserAndSoftInfo.orgID))
                {
                    areaCode = UserAndSoftInfo.companyInfo.areaCode;
                }
                else
                {
                    areaCode = UserAndSoftInfo.loginReturnInfo.AREACODE;
                }
            }
            else
            {
                areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
                if (string.IsNullOrEmpty(areaCode))
                {
                    areaCode = "110";
                }
            }
            string para = string.Format("userId={0}&userType={1}&areaCode={2}", userId, userType, areaCode);
            try
            {
                // Same request shape as GetTaxConsultingInfo, built from the values chosen above.
                TaxConsultingInfoModel data = JsonConvert.DeserializeObject<TaxConsultingInfoModel>(NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("GetTaxConsultingInfo"), para));

                if (data != null)
                {
                    IDAL dal = GlobalManager.instance.GetLocalDAL();
                    //插入执行语句字典
                    Dictionary<string, IDataParameter[]> cmdTextDic = new Dictionary<string, IDataParameter[]>();
                    //删除本地财税资讯
                    List<IDataParameter> list = new List<IDataParameter>();
                    SQLiteParameter sp = new SQLiteParameter("AreaCode", DbType.String);
                    sp.Value = areaCode;
                    list.Add(sp);
                    StringBuilder sql_main = new StringBuilder();
                    sql_main.Append("DELETE from [Information] where areaCode=@AreaCode");
                    // The delete executes at once through ExecuteNonQuery, on its own and ahead of
                    // the insert batch handed to ExecuteSqlTran.
                    dal.ExecuteNonQuery(sql_main.ToString(), list.ToArray());
                    // Only each column's informationTop items are stored, each tagged with its
                    // column's name.
                    foreach (TaxColumn column in data.data)
                    {
                        foreach (Consulting info in column.informationTop)
                        {
                            List<SQLiteParameter> parms = new List<SQLiteParameter>();
                            parms.Add(new SQLiteParameter("@id", info.id));
                            parms.Add(new SQLiteParameter("@areaCode", areaCode));
                            parms.Add(new SQLiteParameter("@title", info.title));
                            parms.Add(new SQLiteParameter("@url", info.url));
                            parms.Add(new SQLiteParameter("@columnName", column.columnName));
                            parms.Add(new SQLiteParameter("@label", column.columnName));
                            parms.Add(new SQLiteParameter("@sort", info.sort));
                            parms.Add(new SQLiteParameter("@clickAmount", info.clickAmount));
                            parms.Add(new SQLiteParameter("@operatorName", info.operatorName));
                            parms.Add(new SQLiteParameter("@updateDate", info.updateDate));
                            string cmdText = "insert into Information( id,areaCode,title,url,columnName,label,sort,clickAmount,operatorName,updateDate ) VALUES (@id,@areaCode,@title,@url,@columnName,@label,@sort,@clickAmount,@operatorName,@updateDate)";
                            // A GUID suffix keeps the identical INSERT texts distinct as
                            // dictionary keys, since Dictionary.Add throws on a duplicate.
                            cmdText += Guid.NewGuid();
                            cmdTextDic.Add(cmdText, parms.ToArray());
                        }
                    }
                   
                    // All inserts for every column run as one ExecuteSqlTran batch.
                    dal.ExecuteSqlTran(cmdTextDic);
                }
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// 点击咨询后增加浏览次数
        /// </summary>
        /// <param name="id">咨询信息的Id</param>
        public static void InformationClickAmountById(string id)
        {
            // The parameter name is "Id" with a capital I; for example, id 7 gives "Id=7".
            string parameters = string.Format("Id={0}", id);
            try
            {
                // The response is discarded; only a thrown exception signals failure.
                NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("informationClickAmountByIdUrl"), parameters);
                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取财税资讯标签信息
        /// </summary>
        public static TaxConsultingLabelModel GetTaxConsultingLabelInfo()
        {
            // Without a login there is no user to query, so null is returned and no request is
            // sent; TaxConsultingHandleBLL logs this as an empty response.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return null;
            }
            string userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
            string userType = UserAndSoftInfo.loginReturnInfo.isIndividualUser ? (0).ToString() : (1).ToString();
            string parameters = string.Format("userId={0}&userType={1}", userId, userType);
            try
            {
                // userId and userType are sent form-urlencoded, and the reply is deserialized as
                // the label model.
                TaxConsultingLabelModel im = JsonConvert.DeserializeObject<TaxConsultingLabelModel>(NetRequestHelper.GetNetRequest_Form_Urlencoded(GlobalManager.instance.GetServerUrl("GetTaxConsultingLabelInfo"), parameters));
                return im;

            }
            catch
            {
                throw;
            }            
        }

        /// <summary>
        /// 定制财税资讯标签
        /// </summary>
        public static JsonResultModel CustomTaxLabels(string labels)
        {
            // As with the label query, no login means null and no request.
            if (UserAndSoftInfo.loginReturnInfo == null)
            {
                return null;
            }
            string userId = UserAndSoftInfo.loginReturnInfo.USER_ID;
            string userType = UserAndSoftInfo.loginReturnInfo.isIndividualUser ? (0).ToString() : (1).ToString();
            // labels goes into the query string unchanged; for example, labels "X" gives
            // "<url>?userId=U1&userType=1&labels=X".
            string request = string.Format("{0}?userId={1}&userType={2}&labels={3}", GlobalManager.instance.GetServerUrl("SaveCustomTaxLabels"), userId, userType, labels);
            try
            {
                JsonResultModel im = JsonConvert.DeserializeObject<JsonResultModel>(NetRequestHelper.GetNetRequest(request));
                return im;

            }
            catch
            {
                throw;
            }  
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Null passes through as null; only single quotes are doubled.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

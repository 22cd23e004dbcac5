/*
 * Fetches common-problem data from the server and keeps a per-area copy in a local SQLite table
 * named CommonProblem. Area selection follows one rule throughout. When logged in, the company's
 * area is used if an organisation ID is set, and the login's own area otherwise. When not logged
 * in, the area saved from the last login is used, or an empty string. GetCommonProblemInfo and
 * GetCommonProblemDetailInfo return the deserialized server response. AddLocalCommonProblemInfo
 * rebuilds the local rows for one area, and GetLocalCommonProblemInfo reads back the rows for the
 * current area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework.ClassLib;
using Newtonsoft.Json;
using System.Data.SQLite;
using System.Data;

namespace DALMEVIA.VALMENO.BLL.Common
{
    public class MainPageBLL
    {
        /// <summary>
        /// 获取常见问题列表
        /// </summary>
        public static CommonProblemModel GetCommonProblemInfo(string keyWords)
        {
            string areaCode = string.Empty;
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                // When an organisation ID is set, companyInfo's area code is used in place of the
                // login's AREACODE.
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
                // Not logged in: falls back to the area code stored in the last-user config.
                areaCode = GlobalManager.instance.GetLastUserInfoConfig("AreaCode");
                if (string.IsNullOrEmpty(areaCode))
                {
                    // Turns a null config value into an empty string, so the request carries an
                    // empty areaCode.
                    areaCode = "";
                }
            }
            // Values are placed in the URL unchanged; for example, keyWords "invoice" and area
            // "X1" give "<url>?keyWords=invoice&areaCode=X1". Per the caller's summary, an empty
            // keyWords requests all problems.
            string request = string.Format("{0}?keyWords={1}&areaCode={2}", GlobalManager.instance.GetServerUrl("GetCommonProblemList"), keyWords, areaCode);
            try
            {
                // The raw response text is deserialized directly; a JSON null body yields null,
                // which CommonProblemHandleBLL checks.
                CommonProblemModel im = JsonConvert.DeserializeObject<CommonProblemModel>(NetRequestHelper.GetNetRequest(request));

                return im;

            }
            catch
            {
                // Rethrows without wrapping, so network and JSON errors reach the caller.
                throw;
            }            
        }

        /// <summary>
        /// 获取本地的常见问题列表
        /// </summary>
        public static List<Problem> GetLocalCommonProblemInfo()
        {
            // Rows exist for this area only if AddLocalCommonProblemInfo was run with the same
            // code.
            string areaCode = GetLocalAreaCode();

            // Single quotes in the area code are doubled so the value stays inside the SQL
            // literal; for example, O'K becomes 'O''K'.
            string cmdText = "select * from CommonProblem where AreaCode='" + EscapeSqlText(areaCode) + "'";
            // Each result row is mapped onto a Problem by PutAll and materialised as a list.
            return GlobalManager.instance.GetLocalDAL().Query(cmdText).PutAll<Problem>().ToList();

        }

        /// <summary>
        /// 本地常见问题所属的地区：企业的、登录用户的，未登录时上次登录的
        /// </summary>
        public static string GetLocalAreaCode()
        {
            // Uses the same precedence as GetCommonProblemInfo: company area, then login area,
            // then the saved last-login area, and finally an empty string.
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
            return areaCode;
        }

        /// <summary>
        /// 添加/更新本地的常见问题列表
        /// </summary>
        public static void AddLocalCommonProblemInfo(string areaCode)
        {
            // keyWords is sent empty so the server returns the whole list for the area, which then
            // replaces the local copy.
            string request = string.Format("{0}?keyWords={1}&areaCode={2}", GlobalManager.instance.GetServerUrl("GetCommonProblemList"), "", areaCode);
            try
            {
                CommonProblemModel commonProblemInfo = JsonConvert.DeserializeObject<CommonProblemModel>(NetRequestHelper.GetNetRequest(request));
                // A null response leaves the local table untouched, so the old rows for the area
                // remain.
                if (commonProblemInfo != null)
                {
                    //插入执行语句字典
                    Dictionary<string, IDataParameter[]> cmdTextDic = new Dictionary<string, IDataParameter[]>();
                    // The delete for this area is added to the dictionary before any insert.
                    List<IDataParameter> list = new List<IDataParameter>();
                    SQLiteParameter sp = new SQLiteParameter("AreaCode", DbType.String);
                    sp.Value = areaCode;
                    list.Add(sp);
                    string sql = "DELETE from [CommonProblem] where AreaCode=@AreaCode";
                    // A fresh GUID suffix keeps each dictionary key distinct; without it, the
                    // repeated INSERT text would make Dictionary.Add throw on a duplicate key.
                    sql += Guid.NewGuid();
                    cmdTextDic.Add(sql, list.ToArray());

                    // data is enumerated without a null check; a null list raises
                    // NullReferenceException to the caller before anything is executed.
                    foreach (Problem data in commonProblemInfo.data)
                    {
                        List<SQLiteParameter> parms = new List<SQLiteParameter>();
                        parms.Add(new SQLiteParameter("@ID", data.ID));
                        // Each row is stored under the requested areaCode, whatever area the
                        // server record belongs to.
                        parms.Add(new SQLiteParameter("@AreaCode", areaCode));
                        parms.Add(new SQLiteParameter("@Title", data.Title));
                        parms.Add(new SQLiteParameter("@Content", data.Content));
                        parms.Add(new SQLiteParameter("@ClickAmount", data.ClickAmount));
                        parms.Add(new SQLiteParameter("@CreateDate", data.CreateDate));
                        parms.Add(new SQLiteParameter("@Operators", data.Operators));
                        parms.Add(new SQLiteParameter("@publishDate", data.publishDate));
                        string cmdText = "INSERT INTO CommonProblem ( ID ,AreaCode ,Title ,Content ,ClickAmount ,CreateDate,Operators,publishDate ) VALUES (@ID,@AreaCode,@Title,@Content,@ClickAmount,@CreateDate,@Operators,@publishDate)";
                        cmdText += Guid.NewGuid();
                        cmdTextDic.Add(cmdText, parms.ToArray());
                    }
                    // The delete and all inserts are handed to ExecuteSqlTran together as one
                    // batch.
                    GlobalManager.instance.GetLocalDAL().ExecuteSqlTran(cmdTextDic);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取常见问题详情信息
        /// </summary>
        public static CommonProblemDetailModel GetCommonProblemDetailInfo(string id)
        {
            // Builds the form parameter string; for example, id 42 gives "id=42".
            string parameters = string.Format("id={0}", id);
            try
            {
                // Posts the parameter string to the GetCommonProblemByContent URL and deserializes
                // the reply.
                CommonProblemDetailModel im = JsonConvert.DeserializeObject<CommonProblemDetailModel>(NetRequestHelper.GetNetRequest_Form_Urlencoded(GlobalManager.instance.GetServerUrl("GetCommonProblemByContent"), parameters));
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
            // Null passes through as null; doubling quotes is the only escaping applied to
            // literals built into SQL text here.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

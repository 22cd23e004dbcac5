/*
 * Server and local-database helpers for account and area screens. The verification and contact
 * methods build a GET query from a phone number (type 1) or email (type 0), call a URL looked up
 * by key in GlobalManager, deserialize a RequestResult and return its first non-null text.
 * PostData wraps an AES-encrypted body in an XML envelope and posts it with the current JWTs. The
 * area, score-rule and group methods query the local SQLite database and map rows into result
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using DALMEVIA.VALMENO.Framework.ClassLib;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 公用业务处理类
    /// </summary>
    public class CommonBLL
    {
        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="sendStr">电话或邮箱的值</param>
        /// <param name="type">值为1时为电话，为0时为邮箱</param>
        public static string GetVerificationCode(string sendStr, int type)
        {
            try
            {
                string rep = "";
                // A type other than 1 or 0 leaves the query empty, and the request is still sent.
                if (type == 1)
                {
                    rep = "mobile=" + sendStr + "&type=1";
                }
                else if (type == 0) {
                    rep = "mail=" + sendStr + "&type=0";
                }
                string strResult = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("VerificationCodeUrl"), rep);
                RequestResult result = JsonConvert.DeserializeObject<RequestResult>(strResult);
                // Null comes from an empty or "null" body; otherwise message wins over ERROR, and
                // SUCCESS is never returned here.
                if (result == null)
                {
                    return null;
                }
                else
                {
                    if (result.message != null)
                    {
                        return result.message;
                    }
                    else {
                        return result.ERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                // Network and JSON errors both reach the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 验证码校验,是否正确
        /// </summary>
        /// <param name="sendStr">电话或邮箱的值</param>
        /// <param name="type">值为1时为电话，为0时为邮箱</param>
        /// <param name="verifyCode">输入的验证码值</param>
        public static string CheckVerificationCode(string sendStr, int type, string verifyCode)
        {
            try
            {
                string rep = "";
                if (type == 1)
                {
                    rep = "mobile=" + sendStr + "&type=1&verifyCode=" + verifyCode;
                }
                else if (type == 0) {
                    rep = "mail=" + sendStr + "&type=0&verifyCode=" + verifyCode;
                }
                string strResult = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("checkoutVerificationCodeUrl"), rep);
                RequestResult result = JsonConvert.DeserializeObject<RequestResult>(strResult);
                if (result == null)
                {
                    return null;
                }
                else
                {
                    // Precedence is message, then ERROR, then SUCCESS, so a non-null message hides
                    // the other two.
                    if (result.message != null)
                    {
                        return result.message;
                    }
                    else if (result.ERROR != null)
                    {
                        return result.ERROR;
                    }
                    else {
                        return result.SUCCESS;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 修改邮箱或电话
        /// </summary>
        /// <param name="sendStr">电话或邮箱的值</param>
        /// <param name="type">值为1时为电话，为0时为邮箱</param>
        /// <param name="verifyCode">输入的验证码值</param>
        /// <param name="useraName">当前登录账户</param>
        public static string UpdateMobileAndMail(string sendStr, int type, string verifyCode, string useraName)
        {
            string strResult = "";
            if (type == 1)
            {
                strResult = "mobile=" + sendStr + "&type=1&verifyCode=" + verifyCode + "&userName=" + useraName;
            }
            else if (type == 0) {
                // This endpoint takes "email=" where the first two methods send "mail=", and the
                // user name is added.
                strResult = "email=" + sendStr + "&type=0&verifyCode=" + verifyCode + "&userName=" + useraName;
            }
            string result = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("UpdateMobileAndEmaileUrl"), strResult);
            RequestResult info = JsonConvert.DeserializeObject<RequestResult>(result);
            // There is no null check here, so a body that deserializes to null raises
            // NullReferenceException.
            if (info.message != null)
            {
                return info.message;
            }
            else if (info.ERROR != null)
            {
                return info.ERROR;
            }
            else {
                return info.SUCCESS;
            }
        }

        /// <summary>
        /// 查询电话或邮箱是否属于个人用户
        /// </summary>
        /// <param name="sendStr">电话或邮箱的值</param>
        /// <param name="type">值为1时为电话，为0时为邮箱</param>
        public static string FindIsPersonal(string sendStr, int type)
        {
            string strResult = "";
            if (type == 1)
            {
                strResult = "mobile=" + sendStr + "&type=1";
            }
            else if (type == 0) {
                // Same email key and precedence as UpdateMobileAndMail.
                strResult = "email=" + sendStr + "&type=0";
            }
            string result = NetRequestHelper.HttpGet(GlobalManager.instance.GetServerUrl("findIsPersonalUrl"), strResult);
            RequestResult info = JsonConvert.DeserializeObject<RequestResult>(result);
            if (info.message != null)
            {
                return info.message;
            }
            else if (info.ERROR != null)
            {
                return info.ERROR;
            }
            else {
                return info.SUCCESS;
            }
        }

        public static tiripPackage PostData(string businessContentStr, string serviceId,ref string gykey)
        {
            string url = GlobalManager.instance.GetServerUrl("ServerUri");
            string token;
            // The exchanged key is written back through gykey so the caller holds the key used for
            // this request; the token from the same exchange goes into identity.
            string gyKey = gykey = GetTokenOrKey.GetChangeKey(url, out token);
            // The key is lowercased before AES encryption, and jm is set to "1" beside the
            // encrypted body.
            string businessContent = EncryptHelper.AESEncrypt(businessContentStr, gyKey.ToLower());
            identity identity = new identity();
            identity.USERNAME = UserAndSoftInfo.userName;
            identity.serviceId = serviceId;
            identity.TOKEN = token;
            tiripPackage package = new tiripPackage() { businessContent = businessContent, identity = identity, jm = "1" };
            string sendStr = XmlHelper.Serializer<tiripPackage>(package);

            // 10000 is passed as the timeout argument; the XML reply is deserialized as another
            // tiripPackage and returned without decrypting its content.
            string rtnStr = NetRequestHelper.SendPostRequestWithJWT(url, sendStr, UserAndSoftInfo.currentAccessJWT, UserAndSoftInfo.currentRefreshJWT, 10000);

            tiripPackage result = XmlHelper.DESerializer<tiripPackage>(rtnStr);

            return result;
        }

        /// <summary>
        /// 查找下级地区列表（code为空时为省级地区）
        /// </summary>
        /// <param name="code">上级地区行政区划代码</param>
        public static AreaInfoResult GetAreaInfo(string code)
        {
            // The code goes in as a SQLite parameter; null or empty becomes "000000", which the
            // summary says selects provinces. Rows are limited to IsValidate '1' and sorted by
            // AreaCode.
            System.Data.DataSet ds = GlobalManager.instance.GetLocalDAL().Query("select AreaCode,AreaName,PAreaCode,AreaShortName from T_Area where PAreaCode=@PAreaCode and IsValidate='1' order by AreaCode",
                new System.Data.IDataParameter[] { new System.Data.SQLite.SQLiteParameter("@PAreaCode", string.IsNullOrEmpty(code) ? "000000" : code) });
            // No table gives null, while a table with no rows gives a result with an empty List.
            if (ds == null || ds.Tables.Count == 0)
            {
                return null;
            }
            // ERROR and SUCCESS are fixed values, and every area is marked isOpenBusiness "1"
            // whatever the row holds.
            AreaInfoResult result = new AreaInfoResult() { ERROR = "1", SUCCESS = "成功", List = new List<AreaInfo>() };
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                result.List.Add(new AreaInfo() { isOpenBusiness = "1", areaCode = dr["AreaCode"].ToString(), areaName = dr["AreaName"].ToString(), pAreaCode = dr["PAreaCode"].ToString(), jC = dr["AreaShortName"].ToString() });
            }
            return result;
        }

        /// <summary>
        /// 查找对应行政区划代码的地区信息
        /// </summary>
        /// <param name="code">地区行政区划代码</param>
        public static AreaInfo GetPAreaInfo(string code)
        {
            // Built with string.Format, so the value passes through EscapeSqlValue first.
            string selectSql = string.Format("select AreaCode,AreaName,PAreaCode,AreaShortName from T_Area where AreaCode='{0}' and IsValidate='1'", EscapeSqlValue(code));
            System.Data.DataSet ds = GlobalManager.instance.GetLocalDAL().Query(selectSql);
            if (ds != null && ds.Tables.Count > 0)
            {
                AreaInfo _areaInfo = new AreaInfo();
                // Each row overwrites the same object, so the last row wins; with no matching rows
                // a blank AreaInfo is returned, not null.
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    _areaInfo.isOpenBusiness = "1";
                    _areaInfo.areaCode = dr["AreaCode"].ToString();
                    _areaInfo.areaName = dr["AreaName"].ToString();
                    _areaInfo.pAreaCode = dr["PAreaCode"].ToString();
                    _areaInfo.jC = dr["AreaShortName"].ToString();
                }
                return _areaInfo;
            }
            return null;
        }

        /// <summary>
        /// 获取积分规则配置
        /// </summary>
        public static List<ScoreRuleConfig> GetScoreRuleConfig()
        {
            string selectSql = string.Format("select * from score_rule_config");
            System.Data.DataSet ds = GlobalManager.instance.GetLocalDAL().Query(selectSql);
            if (ds != null && ds.Tables.Count > 0)
            {
                // Columns are mapped onto ScoreRuleConfig by EntityOperationHelper.PutAll; null
                // only when the query yields no table.
                return EntityOperationHelper.PutAll<ScoreRuleConfig>(ds).ToList();
            }
            return null;
        }

        public static TaxInfoResult GetProvince(string groupId, string code)
        {
            string selectSql = "";
            // With a groupId, that group's children are listed; otherwise top-level groups (the
            // fixed PGroupID) in the given area code.
            if (!string.IsNullOrEmpty(groupId))
            {
                selectSql = string.Format("select GroupID,GroupName,AreaCode,GroupShort,PGroupID from T_Group where PGroupID='{0}'", EscapeSqlValue(groupId));
            }
            else {
                selectSql = string.Format("select GroupID,GroupName,AreaCode,GroupShort,PGroupID from T_Group where PGroupID='00000000000' and AreaCode='{0}'", EscapeSqlValue(code));
            }
            System.Data.DataSet ds = GlobalManager.instance.GetLocalDAL().Query(selectSql);
            if (ds != null && ds.Tables.Count > 0)
            {
                // ERROR is fixed at "1" as in GetAreaInfo; rows keep database order because the
                // query has no ORDER BY.
                TaxInfoResult result = new TaxInfoResult();
                result.ERROR = "1";
                result.List = new List<TaxInfo>();
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    TaxInfo info = new TaxInfo();
                    info.groupId = dr["GroupID"].ToString();
                    info.areaCode = dr["AreaCode"].ToString();
                    info.groupName = dr["GroupName"].ToString();
                    info.groupShort = dr["GroupShort"].ToString();
                    info.groupParent = dr["PGroupID"].ToString();
                    result.List.Add(info);
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        static string EscapeSqlValue(string value)
        {
            // Doubling each quote keeps the value inside the literal: "it's" becomes "it''s". Null
            // stays null, which string.Format renders as empty, so the query then compares with
            // ''.
            return value == null ? null : value.Replace("'", "''");
        }

        bool CheckPhone(string input)
        {
            // Input shorter than 11 characters is rejected before any pattern runs.
            if (input.Length < 11)
            {
                return false;
            }
            // Passes if any pattern matches; for "13912345678" the first sees 1, 3, 9 and eight
            // more digits. The second pattern has no end anchor, so longer input whose first 11
            // characters fit it also passes.
            Regex regex1 = new Regex("^1[3578][01379]\\d{8}$");
            Regex regex2 = new Regex("^1[34578][01256]\\d{8}");
            Regex regex3 = new Regex("^(1[012345678]\\d{8}|1[345678][012356789]\\d{8})$");
            if (regex1.IsMatch(input) || regex2.IsMatch(input) || regex3.IsMatch(input))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }

    /// <summary>
    /// JSON reply shape; the methods above read message first, then ERROR, then SUCCESS, and none
    /// of them reads List.
    /// </summary>
    public class RequestResult
    {
        public string SUCCESS { get; set; }
        public string message { get; set; }
        public string ERROR { get; set; }
        public List<DALMEVIA.VALMENO.BLL.Model.AreaInfo> List { get; set; }
    }
}

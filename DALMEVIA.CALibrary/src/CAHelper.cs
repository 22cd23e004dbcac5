/*
 * Wraps one COM signing-client object and exposes certificate operations on the token: finding the
 * inserted certificate ID, PIN login and retry count, exporting the signing certificate, signing
 * and verifying data, and reading certificate fields. Every call goes to the single COM instance
 * created in the constructor, so a CAHelper holds that client for its whole lifetime. CheckValid
 * chains GetCertBasicinfo with the three substring helpers to compare the certificate's start and
 * end dates against today. Status strings use message text, a "▓" separator and a numeric code,
 * and success is "▓" followed by the value.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DALMEVIA.CALibrary
{
    public class CAHelper
    {
        /// <summary>
        /// COM client set once by the constructor; every method below calls it and would fail if it
        /// were not assigned.
        /// </summary>
        private XTXAppCOMLib.XTXApp _xtxApp;


        public CAHelper()
        {
            // Creates the COM object from its registered class ID; if the component is not
            // registered, creation throws, and the callers shown here catch that and report a
            // missing CA driver with code 401.
            this._xtxApp = (XTXAppCOMLib.XTXApp)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6")));
            // Runs in the constructor so this option is already in place before any signing,
            // verification or certificate call on the instance.
            this._xtxApp.SetUserConfig(16, "SM2");
        }

        /// <summary>
        /// 校验服务器证书
        /// </summary>
        /// <param name="strCert">服务器证书strCert</param>
        /// <param name="strInData">服务器签名数据serverRandom</param>
        /// <param name="strSignValue">服务器签名值serverPacket</param>
        /// <returns></returns>
        public bool VerifySignedData(string strCert,string strInData, string strSignValue)
        {
            return _xtxApp.SOF_VerifySignedData(strCert, strInData, strSignValue);
        }

        /// <summary>
        /// 验证证书密码
        /// </summary>
        /// <param name="strCertID">证书ID</param>
        /// <param name="strPin">密码</param>
        /// <returns></returns>
        public bool VerifyUserPIN(string strCertID, string strPin)
        {
            return _xtxApp.SOF_Login(strCertID, strPin);
        }

        /// <summary>
        /// 获取剩余重试次数
        /// </summary>
        /// <param name="strCertID">证书ID</param>
        /// <returns></returns>
        public int GetUserPINRetryCount(string strCertID)
        {
            return _xtxApp.SOF_GetRetryCount(strCertID);
        }

        /// <summary>
        /// 获取用户证书
        /// </summary>
        /// <param name="strCertID">证书ID</param>
        /// <returns></returns>
        public string ExportUserSignCert(string strCertID)
        {
            string strUserCert = _xtxApp.SOF_ExportUserCert(strCertID);
            // The signing export and the exchange export are compared for the same ID; equal
            // results make the method return an empty string instead of a certificate.
            string strUserEncryCert = _xtxApp.SOF_ExportExChangeUserCert(strCertID);
            

            if (strUserCert == strUserEncryCert)   //获取证书为加密证书
            {
                return "";
            }
            return strUserCert;
        }

        /// <summary>
        /// 获取证书的基本信息
        /// </summary>
        /// <param name="strCert">证书</param>
        /// <param name="type">类型，11为证书有效期始，12为证书有效期止</param>
        /// <returns></returns>
        public string GetCertBasicinfo(string strCert, short type)
        {
            return _xtxApp.SOF_GetCertInfo(strCert, type);
        }

        /// <summary>
        /// 证书的年度
        /// </summary>
        /// <param name="strCertValid">证书的有效时间格式</param>
        /// <returns></returns>
        public string GetCertValidYear(string strCertValid)
        {
            // The three date helpers assume the string begins with yyyyMMdd digits: year is
            // characters 0 to 3, month 4 to 5, day 6 to 7; a string shorter than 8 characters
            // makes Substring throw ArgumentOutOfRangeException.
            return strCertValid.Substring(0, 4);
        }
        /// <summary>
        /// 证书的月份
        /// </summary>
        /// <param name="strCertValid">证书的有效时间格式</param>
        /// <returns></returns>
        public string GetCertValidMonth(string strCertValid)
        {
            return strCertValid.Substring(4, 2);
        }
        /// <summary>
        /// 证书的天
        /// </summary>
        /// <param name="strCertValid">证书的有效时间格式</param>
        /// <returns></returns>
        public string GetCertValidDay(string strCertValid)
        {
            return strCertValid.Substring(6, 2);
        }

        /// <summary>
        /// 获取设备类型
        /// </summary>
        /// <param name="strCertID">证书ID</param>
        /// <returns></returns>
        public string GetDeviceType(string strCertID)
        {
            return _xtxApp.GetDeviceInfo(strCertID, 7);
        }

        /// <summary>
        /// 对证书签名
        /// </summary>
        /// <param name="strCertID">证书ID</param>
        /// <param name="strInData">针对服务器传来的信息签名serverRandom</param>
        /// <returns></returns>
        public string SignedData(string strCertID, string strInData)
        {
            return _xtxApp.SOF_SignData(strCertID, strInData);
        }

        /// <summary>
        /// 验证证书的有效性
        /// </summary>
        /// <param name="strUserCert"></param>
        /// <returns></returns>
        public bool CheckValid(string strUserCert)
        {
            string startTime = GetCertBasicinfo(strUserCert, 11);
            string year = GetCertValidYear(startTime);
            string month = GetCertValidMonth(startTime);
            string day = GetCertValidDay(startTime);

            string stampDate = year + "/" + month + "/" + day;
            // Today is formatted and parsed back so both dates are midnight values and the
            // subtraction gives whole days; Convert.ToDateTime parses the "yyyy/MM/dd" strings
            // with the current culture.
            string CurrDate = System.DateTime.Now.ToString("yyyy/MM/dd");

            DateTime dt = Convert.ToDateTime(stampDate);
            DateTime dtCurr = Convert.ToDateTime(CurrDate);
            // A start date tomorrow gives days = 1 and is rejected; a start date today gives 0 and
            // passes on to the end-date check.
            int days = (dt - dtCurr).Days;

            if (days > 0) //证书还未生效
            {
                return false;
            }

            string endTime = GetCertBasicinfo(strUserCert, 12);
            string year1 = GetCertValidYear(endTime);
            string month1 = GetCertValidMonth(endTime);
            string day1 = GetCertValidDay(endTime);

            string stampDate1 = year1 + "/" + month1 + "/" + day1;
            DateTime dt1 = Convert.ToDateTime(stampDate1);
            days = (dt1 - dtCurr).Days;

            // The end date is compared with the same dtCurr; a certificate that expired 30 days
            // ago gives days = -30 and still passes, while one that expired 45 days ago gives -45
            // and fails.
            if (days <= -45) //过期证书不可用
            {
                return false;
            }
            else if (days >= 0 && days <= 90)
            {
                // The 0 to 90 range and every other remaining value both return true, so only the
                // two earlier checks can reject a certificate.
                return true;
            }

            return true;
        }


        /// <summary>
        /// Collapses "||" to "|", takes the second '|'-separated field and strips '&amp;'; for
        /// example "A||B&amp;&amp;" becomes "A|B&amp;&amp;", splits to ["A","B&amp;&amp;"] and
        /// returns "B". An empty list, or one with no separator, returns "".
        /// </summary>
        public string GetCertID()
        {
            var certList = _xtxApp.SOF_GetUserList();
            if (!string.IsNullOrEmpty(certList))
            {
                certList = certList.Replace("||", "|");
                string[] tmpArray = certList.Split('|');
                if (tmpArray.Count() > 1)
                {
                    var certIDTemp = tmpArray[1];
                    certIDTemp = certIDTemp.Replace("&", "");
                    return certIDTemp;
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the user list again and returns, prefixed with "▓", the part of its first
        /// '/'-separated segment before the first "||"; for example "A||B/C" yields "▓A". Codes:
        /// 402 when no certificate ID is found, 400 when the list has no '/', 401 for any
        /// exception.
        /// </summary>
        public string GetCertInfo()
        {
            try
            {
                string certID = GetCertID();
                if (string.IsNullOrEmpty(certID))
                {
                    return "请插入CA证书▓402";
                }

                var certList = _xtxApp.SOF_GetUserList();
                if (!string.IsNullOrEmpty(certList))
                {
                    string[] tmpArray = certList.Split('/');
                    if (tmpArray.Count() > 1)
                    {
                        return "▓" + tmpArray[0].Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    }
                }
                return "获取纳税人信息失败▓400";
            }
            catch (Exception)
            {
                return "未安装CA驱动▓401";
            }
        }
    }
}

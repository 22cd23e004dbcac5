/*
 * Performs a certificate-based single sign-on against a tax portal's CAS login and returns the
 * resulting session cookie string. CALogin drives the sequence: fetch the login page for its
 * cookies and hidden lt and execution fields, request a server random and server certificate, then
 * use CAHelper to check the PIN, the local certificate's dates and the server's signature and to
 * sign the server random. It then posts the form built by CaLoginModel.ToPostParam. UrlEncode,
 * GetTimeStamp and GetInput supply encoded field values, the t query value and the scraped hidden
 * fields, and results follow CAHelper's "message▓code" convention.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.CALibrary
{
    public class ETaxLoginHelper
    {
        /// <summary>
        /// Created anew inside CALogin's try block, so a COM creation failure ends up as code 401;
        /// nothing may use it before that assignment.
        /// </summary>
        private CAHelper _caHelper;

        public ETaxLoginHelper()
        {
            
        }

        public  string CALogin(string caPassword)
        {
            try
            {
                _caHelper = new CAHelper();
                string certID = _caHelper.GetCertID();
                if (string.IsNullOrEmpty(certID))
                {
                    return "请插入CA证书▓402";
                }

                // One millisecond timestamp is reused in the URL of the first request, the referer
                // of the second request and the URL of the final login post.
                var timeStamp = GetTimeStamp();

                //第一步（HTTPS GET）：		 调用登录页面, cookie保存页面Cookie值
                string cookie = "";
                //注意cookie是tax.beijing.chinatax.gov.cn域名下的cookie
                string interContent = NetRequestHelper.HttpPostWithInfos("https://etax.beijing.chinatax.gov.cn/sso/login?service=https://etax.beijing.chinatax.gov.cn/xxmh/html/index_login.html?t=" + timeStamp, "https://etax.beijing.chinatax.gov.cn/xxmh/html/index.html","", ref cookie);
                // The returned cookie text is split on commas, and each piece keeps only its
                // name=value before the first ';', joined with ';'; for example "a=1; path=/,b=2;
                // path=/" becomes "a=1;b=2".
                string interCookie = string.Empty;
                string[] coo = cookie.Split(',');
                for (int i = 0; i < coo.Length; i++)
                {
                    //保存以上Cookie
                    if (i < coo.Length - 1)
                    {
                        interCookie += coo[i].Split(';')[0] + ";";
                    }


                    else
                    {
                        interCookie += coo[i].Split(';')[0];
                    }
                }

                //提取FileString中指定位置后的字符串
                string lt = GetInput(interContent, "lt");
                // Both hidden fields come from the first page's HTML; if a field is missing,
                // GetInput returns "" and the login post carries an empty value.
                string execution = GetInput(interContent, "execution");
                //第二步（HTTPS POST）： 生成证书随机数serverRandom，保存

                string BACSessionId = "";

                string result = NetRequestHelper.HttpPostWithInfos("https://etax.beijing.chinatax.gov.cn/sso/auth/genCaRandnum.do", "https://etax.beijing.chinatax.gov.cn/sso/login?service=https://etax.beijing.chinatax.gov.cn/xxmh/html/index_login.html?t=" + timeStamp, interCookie, ref BACSessionId);

                // A response body that is not JSON makes DeserializeObject throw, which the catch
                // below reports as code 401.
                CaRandnumModel model = JsonConvert.DeserializeObject<CaRandnumModel>(result);
                if (model != null)
                {
                    // Only rtnCode "00" continues; any other code returns the model re-serialized
                    // as JSON with no "▓" code, and a null model returns the raw response text.
                    if (model.rtnCode == "00")
                    {
                        //第三步：首先校验证书密码，再读取证书内容读取证书内容  ，调用校验服务器证书，校验成功校验服务器证书;
                        if (!_caHelper.VerifyUserPIN(certID, caPassword))
                        {
                            // A failed PIN check returns code 403 with the tries left; a count
                            // below 3 adds the lock warning, so 2 gives the long message and 3 or
                            // more gives the short one.
                            int retry = _caHelper.GetUserPINRetryCount(certID);
                            if (retry < 3)
                            {
                                return "校验证书密码失败!您还有" + retry + "次机会重试!证书密码验证剩余0次时，证书将会锁死且只能到税务大厅解锁，请谨慎输入！▓403";
                            }
                            else
                            {
                                return "校验证书密码失败!您还有" + retry + "次机会重试!▓403";
                            }

                        }

                        //证书
                        string userCert = _caHelper.ExportUserSignCert(certID);
                        //验证证书有效性
                        if (!_caHelper.CheckValid(userCert))
                        {
                            return "证书验证失败▓404";
                        }

                        // The server's signature over serverRandom is checked against its
                        // certificate before the client signs anything; a mismatch returns 405.
                        bool isValid = _caHelper.VerifySignedData(model.serverHelloVo.strServerCert, model.serverHelloVo.serverRandom, model.serverHelloVo.serverPacket);
                        if (!isValid)
                        {
                            return "验证服务器端信息失败▓405";
                        }

                        //第四步：调用客户端签名  调用客户端签名,对服务器端证书签名，将网页返回数据中的serverRandom字段数据作为签名的原文,供cas认证服务端校验。

                        string clientSignVal = _caHelper.SignedData(certID, model.serverHelloVo.serverRandom);
                        if (clientSignVal == null || clientSignVal == "")
                        {
                            return "客户端签名失败!▓406";
                        }

                        CaLoginModel md = new CaLoginModel();
                        md.randNum = model.serverHelloVo.serverRandom;

                        // Fixed client descriptors for the form; fields never set here, such as
                        // userName, captchCode or token, stay null and appear as empty values in
                        // ToPostParam.
                        md._czxt = "Windows"; //操作系统
                        md._czxtbb = "Windows+10"; //操作系统版本
                        md._eventId = "submit";
                        md._llqbb = "11.0";
                        md.sjly = "2";
                        md._llqmc = "IE";
                        md.authencationHandler = "CaAuthencationHandler";

                        // These values pass through UrlEncode because ToPostParam concatenates
                        // without encoding; lt and randNum are sent exactly as received.
                        md.passWord = UrlEncode(caPassword);
                        md.execution = UrlEncode(execution); //第一步中返回的值
                        md.lt = lt; //第一步中返回的值
                        md.signAlgo = "";
                        md.certId = UrlEncode(certID);
                        md.signData = UrlEncode(clientSignVal);
                        md.signCert = UrlEncode(userCert);
                        md.caType = "07";

                        string bacSessionId = "";
                        string statusCode = "";
                        string result1 = NetRequestHelper.HttpPostCALogin("https://etax.beijing.chinatax.gov.cn/sso/login?service=https://etax.beijing.chinatax.gov.cn/xxmh/html/index_login.html?t=" + timeStamp, interCookie, ref bacSessionId, md.ToPostParam(), ref statusCode);
                        // Success is decided only by the response text containing "CAS登录成功".
                        if (result1.Contains("CAS登录成功"))
                        {
                            //调用ajax登录返回的cookie内容， 拼接到 cookie 后面，作为调用税务平台接口的cookie值
                            var pattern = "TGC=(.*?);";
                            // Captures the text between "TGC=" and the next ';' in the returned
                            // cookie header; with no match, Groups[1].Value is "" and the cookie
                            // ends in ";TGC=;".
                            var tgc = new Regex(pattern).Match(bacSessionId).Groups[1].Value;


                            // The TGC value is appended to the first-step cookies, and the leading
                            // "▓" gives callers an empty message part followed by the cookie
                            // string.
                            interCookie += ";TGC=" + tgc + ";";
                            return "▓" + interCookie;
                        }
                        else
                        {
                            return "CAS登录失败，请重试▓407";
                        }
                    }
                    else
                    {
                        return JsonConvert.SerializeObject(model);
                    }
                }
                else
                {
                    return result;
                }
            }
            catch (Exception)
            {
                // Any exception in the sequence, including network or JSON errors, is reported
                // with the driver message and code 401.
                return "未安装CA驱动▓401";
            }
        }


        /// <summary>
        /// Encodes one character at a time: a character whose HttpUtility.UrlEncode result is
        /// longer than one character is replaced by that result in upper case, so '/' becomes "%2F"
        /// rather than "%2f". A non-ASCII character becomes its UTF-8 "%XX" groups. A space encodes
        /// to "+", which is one character long, so the raw space is kept. A null str throws
        /// NullReferenceException at the foreach.
        /// </summary>
        public string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in str)
            {
                if (HttpUtility.UrlEncode(c.ToString()).Length > 1)
                {
                    builder.Append(HttpUtility.UrlEncode(c.ToString()).ToUpper());
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }


        /// <summary>
        /// Milliseconds between the local-time DateTime.Now and the Unix epoch, written as a
        /// decimal string.
        /// </summary>
        public string GetTimeStamp()
        {
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// The pattern only matches tags written exactly as &lt;input name="X" value="Y"/&gt;, with
        /// name before value and no space before "/&gt;". Newlines are removed first, so a tag
        /// split across lines still matches. All matches are concatenated, no match gives "", and
        /// inputName goes into the regex unescaped.
        /// </summary>
        public string GetInput(string FileString, string inputName)
        {
            var res = "";
            var pattern = "<input name=\"" + inputName + "\" value=\"(.*?)\"/>";

            var m = Regex.Matches(FileString.Replace("\n", ""), pattern);

            foreach (Match match in m)
                res += match.Groups[1].Value;

            return res;
        }
    }

    /// <summary>
    /// Form fields of the CAS login post; fields left null add empty values to the body.
    /// </summary>
    public class CaLoginModel
    {
        public string _czxt;
        public string _czxtbb;
        public string _eventId;
        public string _llqbb;
        public string _llqmc;
        public string authencationHandler;
        public string captchCode;
        public string caType;
        public string certId;
        public string csessionid;
        public string execution;
        public string loginType;
        public string lt;
        public string passWord;
        public string randNum;
        public string scene;
        public string sig;
        public string signAlgo;
        public string signCert;
        public string signData;
        public string sjly;
        public string token;
        public string uid;
        public string userName;
        public string zjlxDm;


        /// <summary>
        /// Builds the body by plain concatenation in a fixed order with no encoding, so callers
        /// must encode any value that can contain '&amp;', '=' or '+'.
        /// </summary>
        public string ToPostParam()
        {
            return "lt=" + lt + "&execution=" + execution + "&_eventId=" + _eventId + "&_llqmc=" + _llqmc + "&_llqbb=" + _llqbb + "&_czxt=" + _czxt + "&_czxtbb=" + _czxtbb + "&authencationHandler=" + authencationHandler + "&userName=" + userName + "&passWord=" + passWord + "&sjly=" + sjly + "&captchCode=" + captchCode + "&loginType=" + loginType + "&zjlxDm=" + zjlxDm + "&randNum=" + randNum + "&signData=" + signData + "&signCert=" + signCert + "&signAlgo=" + signAlgo + "&caType=" + caType + "&certId=" + certId + "&uid=" + uid + "&csessionid=" + csessionid + "&sig=" + sig + "&token=" + token + "&scene=" + scene;
        }
    }

    /// <summary>
    /// Server part of the random-number response: serverRandom is both the data VerifySignedData
    /// checks and the data the client signs, serverPacket is the server's signature, and
    /// strServerCert is its certificate.
    /// </summary>
    public class ServerHelloVo
    {
        public string serverRandom { get; set; }
        public string strServerCert { get; set; }
        public int errorCode { get; set; }
        public string serverPacket { get; set; }
    }

    /// <summary>
    /// Top-level JSON of the random-number request; Json.NET maps keys to these property names, by
    /// default ignoring case.
    /// </summary>
    public class CaRandnumModel
    {
        public string rtnCode { get; set; }
        public ServerHelloVo serverHelloVo { get; set; }
    }
}

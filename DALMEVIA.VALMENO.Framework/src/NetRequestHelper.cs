using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;
using System.Web.UI;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.Framework.RequestData;
using DALMEVIA.VALMENO.Framework.ClassLib;
using System.Windows.Forms;
using DALMEVIA.VALMENO.DAL;


namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 描述：调用http请求帮助类
    /// </summary>
    public class NetRequestHelper
    {
        #region 发起http请求
        /// <summary>
        /// 透过代理请求资源
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="json">请求传递的参数</param>
        /// <returns>请求后返回的结果</returns>
       public static string GetNetRequest( string url, string json)
        {
            // Posts JSON text. Both the length and the bytes come from UTF-8 encoding. For
            // example, a 12-character ASCII body gives ContentLength 12. Characters outside
            // ASCII take several bytes each, and the count includes them.
            try
            {
                string mUrl = url;//服务器端的子程序，负责处理post data
                string info = json;//Post的数据
                // The length is counted in UTF-8 bytes, the same bytes that are written.
                UTF8Encoding encoding = new UTF8Encoding(false);//采用UTF-8编码方法
                int infolength = encoding.GetByteCount(info);//取要发送数据的长度
                // The cast assumes an http or https URL. For another scheme WebRequest.Create
                // returns a different type, and the InvalidCastException is caught by the general
                // handler below, logged and rethrown.
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(mUrl);//创建到服务器的连接
                myRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                myRequest.Method = "POST";//设置连接方式为post
                // The 5000 ms limit applies to GetRequestStream and GetResponse, so a slow server
                // surfaces here as a WebException with a Timeout status.
                myRequest.Timeout = 5000;//设置服务器等待时间，5秒
                myRequest.ContentType = "application/json";//设置类容格式
                // Sends the process user's default network credentials when the server challenges
                // for Windows-integrated authentication.
                myRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                myRequest.ContentLength = infolength;//设置post数据长度
                // The proxy is fetched again on every call, so a changed proxy setting applies to
                // the next request. When GetProxy returns null, the request keeps the framework's
                // default proxy.
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    myRequest.Proxy = proxy;
                }
                // Opening the request stream starts the connection, so ContentLength must already
                // be set and exactly that many bytes must be written afterwards.
                System.IO.Stream newStream = myRequest.GetRequestStream();
                byte[] sendData = encoding.GetBytes(info);

                // sendData.Length equals infolength because both come from the same UTF8Encoding
                // instance.
                newStream.Write(sendData, 0, infolength);
                //服务器返回 
                HttpWebResponse res = (HttpWebResponse)myRequest.GetResponse();
                StreamReader readStream = null;
                // The reply is decoded as UTF-8 whatever charset the server declares.
                readStream = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                string callback = readStream.ReadToEnd();
                // readStream was assigned just above, so the check passes. Closing the reader also
                // closes the response stream under it.
                if (readStream != null)
                {
                    readStream.Close();
                }
                return callback;
            }
            catch (WebException ex)
            {
                LogHelper.ErrorLog(typeof(NetRequestHelper).ToString() + ".GetNetRequest方法中，请求连接：" + url + (json == "" ? "" : "?") + json, ex);
                // Network failures are logged and then passed on as exceptions, so callers of this
                // method must catch them; no sentinel string is returned.
                throw ex;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(NetRequestHelper).ToString() + ".GetNetRequest方法中，请求连接：" + url + (json == "" ? "" : "?") + json, ex);
                // Any other failure is logged with the same text and rethrown unchanged.
                throw;
            }

        }

        /// <summary>
        /// 透过代理请求资源
        /// </summary>
        /// <param name="url">url地址</param>
        /// <param name="json">请求传递的参数</param>
        /// <returns>请求后返回的结果</returns>
        public static string GetNetRequest_Form_Urlencoded(string url, string json)
        {
            try
            {
                string mUrl = url;//服务器端的子程序，负责处理post data
                string info = json;//Post的数据
                // ContentLength is the character count, which matches the bytes only because
                // ASCIIEncoding writes one byte per character. A non-ASCII character becomes a
                // single '?' byte, so "a=1&b=2" gives 7 characters and 7 bytes.
                int infolength = info.Length;//取要发送数据的长度
                ASCIIEncoding encoding = new ASCIIEncoding();//采用ASCII编码方法

                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(mUrl);//创建到服务器的连接
                myRequest.Timeout = 5000;//设置服务器等待时间，5秒
                myRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                myRequest.Method = "POST";//设置连接方式为post
                // The body must already be form-encoded, such as "a=1&b=2"; no encoding is applied
                // here.
                myRequest.ContentType = "application/x-www-form-urlencoded";//设置类容格式
                myRequest.Credentials = CredentialCache.DefaultNetworkCredentials;
                myRequest.ContentLength = infolength;//设置post数据长度
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    myRequest.Proxy = proxy;
                }
                System.IO.Stream newStream = myRequest.GetRequestStream();
                byte[] sendData = encoding.GetBytes(info);

                // Writes exactly infolength bytes, the same count declared in ContentLength.
                newStream.Write(sendData, 0, infolength);
                //服务器返回 
                HttpWebResponse res = (HttpWebResponse)myRequest.GetResponse();
                StreamReader readStream = null;
                // Only the request body is ASCII; the reply is read as UTF-8.
                readStream = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                string callback = readStream.ReadToEnd();
                if (readStream != null)
                {
                    readStream.Close();
                }
                return callback;
            }
            catch (WebException ex)
            {

                // Failures are logged with this method's name and the URL plus body, then rethrown
                // like in the JSON variant.
                LogHelper.ErrorLog(typeof(NetRequestHelper).ToString() + ".GetNetRequest_Form_Urlencoded方法中，请求连接：" + url + (json == "" ? "" : "?") + json, ex);
                throw ex;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(typeof(NetRequestHelper).ToString() + ".GetNetRequest_Form_Urlencoded方法中，请求连接：" + url + (json == "" ? "" : "?") + json, ex);
                throw;
            }

        }
        /// <summary>
        /// 发送Xml Post请求
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public static string SendPostRequest(string urlStr, string strXML, int timeout = 10000)
        {
            // The bytes are computed before the try block, so a null strXML throws
            // ArgumentNullException straight to the caller instead of returning the sentinel.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strXML);
            try
            {
                System.IO.Stream reqStream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.Accept = "*/*";
                // The timeout is in milliseconds and defaults to 10000, twice the fixed 5000 used
                // by the older helpers above.
                request.Timeout = timeout;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                // With Expect100Continue off, the body is sent at once rather than after a
                // 100-Continue reply. The setting is on the ServicePoint shared by requests to the
                // same host, so it also affects them.
                request.ServicePoint.Expect100Continue = false;
                // NoCacheNoStore makes every call reach the server and keeps the reply out of any
                // cache.
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                // Failures while opening or writing the body end here and return the sentinel
                // without logging. The outer catch only sees later failures, such as those from
                // GetResponse.
                try
                {
                    reqStream = request.GetRequestStream();
                    reqStream.Write(bytes, 0, bytes.Length);
                    reqStream.Close();
                }
                catch (WebException ex)
                {
                    if (reqStream != null) reqStream.Close();
                    reqStream = null;
                    request = null;

                    return "网络连接异常";//HTTP请求写入异常
                }
                catch (Exception ex)
                {
                    if (reqStream != null) reqStream.Close();

                    request = null;

                    return "网络连接异常";
                }

                StreamReader reader = null;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The reply is decoded as GBK, unlike the JSON methods that read UTF-8, so the XML
                // endpoint's reply has to use that encoding.
                reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("GBK"));
                string responseResult = reader.ReadToEnd();
                response.Close();

                return responseResult;
            }
            catch (Exception ex)
            {
                // Everything else, including error statuses that GetResponse raises as
                // WebException, is logged under a fixed label and returned as the same sentinel. A
                // write failure and a server error therefore look identical to the caller.
                LogHelper.ErrorLog("后台接口", ex);
                return "网络连接异常";//未知异常
            }
        }

        /// <summary>
        /// 发送Xml Post请求(JWT验证)
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public static string SendPostRequestWithJWT(string urlStr, string strXML, string accessToken,string refreshToken, int timeout = 10000)
        {
            // This follows the same steps as SendPostRequest, and the only difference is the
            // accessToken header added below.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strXML);
            try
            {
                System.IO.Stream reqStream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.Accept = "*/*";
                request.Timeout = timeout;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                // The header takes the accessToken argument, not the token stored in
                // UserAndSoftInfo.
                request.Headers.Add("accessToken",accessToken);
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                try
                {
                    reqStream = request.GetRequestStream();
                    reqStream.Write(bytes, 0, bytes.Length);
                    reqStream.Close();
                }
                catch (WebException ex)
                {
                    if (reqStream != null) reqStream.Close();
                    reqStream = null;
                    request = null;

                    return "网络连接异常";//HTTP请求写入异常
                }
                catch (Exception ex)
                {
                    if (reqStream != null) reqStream.Close();

                    request = null;

                    return "网络连接异常";
                }

                StreamReader reader = null;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The reply is decoded as GBK, like SendPostRequest.
                reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("GBK"));
                string responseResult = reader.ReadToEnd();
                response.Close();

                return responseResult;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("后台接口", ex);
                return "网络连接异常";//未知异常
            }
        }
        /// <summary>
        /// 发送JSON Post请求
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string SendJsonPostRequest(string urlStr, string json, int timeout = 10000)
        {
            // This is the JSON counterpart of SendPostRequest: UTF-8 in both directions and no
            // token header, which is why getJWT uses it before any token exists.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
            try
            {
                System.IO.Stream reqStream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                request.Timeout = timeout;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                try
                {
                    reqStream = request.GetRequestStream();
                    reqStream.Write(bytes, 0, bytes.Length);
                    reqStream.Close();
                }
                catch (WebException ex)
                {
                    if (reqStream != null) reqStream.Close();
                    reqStream = null;
                    request = null;

                    return "网络连接异常";//HTTP请求写入异常
                }
                catch (Exception ex)
                {
                    if (reqStream != null) reqStream.Close();

                    request = null;

                    return "网络连接异常";
                }

                StreamReader reader = null;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The reply is decoded as UTF-8, not GBK as in the XML methods.
                reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string responseResult = reader.ReadToEnd();
                response.Close();

                return responseResult;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("后台接口", ex);
                // Any failure after the body is written is logged and turned into the same
                // sentinel text that getJWT compares against.
                return "网络连接异常";//未知异常
            }
        }

        /// <summary>
        /// JSON发送请求自动验证
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="body"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static string SendAutoJsonRequest(string urlStr, string body, int timeout = 10000)
        {
            // The first attempt uses the current access token. The result is the reply body,
            // "401", "402" or the sentinel text.
            string res = SendJsonPostRequestWithJWT(urlStr, body, timeout);
            // "401" means the server refused the access token, so the refresh token is spent to
            // obtain a new pair before retrying.
            if (res == "401")
            {
                //获取刷新token接口链接
                string refreshJwtUrl = GlobalManager.instance.get143APIUrl("refreshJwt");
                //刷新token参数实体
                GetJWTReqModel getJWTReqModel = new GetJWTReqModel();
                // The refresh request body carries client and machine details serialized from
                // GetJWTReqModel.
                getJWTReqModel.eventType = "0";//事件类型
                getJWTReqModel.clientVersion = UserAndSoftInfo.clientversion;//当前软件版本
                getJWTReqModel.operatingSystem = SystemHelper.GetSystemVersion();
                getJWTReqModel.ip = NetWorkHelper.GetAddressIP();
                getJWTReqModel.deviceId = SystemHelper.GetDeviceID();
                // The resolution text comes from the primary screen; for example, a 1920 by 1080
                // screen gives "1920*1080".
                int sWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                int sHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                getJWTReqModel.resolution = sWidth.ToString() + "*" + sHeight.ToString();

                //发送refreshToken请求，并判断返回结果
                string refreshRes = refreshJWT(refreshJwtUrl, JsonConvert.SerializeObject(getJWTReqModel));
                // A "402" from the refresh call is passed back at once, with no parsing.
                if (refreshRes == "402")
                {
                    return refreshRes;
                }
                // A reply that is not JSON for JWTModel, including the sentinel text, makes
                // deserialization throw. refreshEntity then stays null and is handled by the check
                // below.
                JWTModel refreshEntity = null;
                try
                {
                    refreshEntity = JsonConvert.DeserializeObject<JWTModel>(refreshRes);
                }
                catch (Exception)
                {
                }
                // On any failed refresh, the caller gets the refresh reply text rather than the
                // original "401".
                if (refreshEntity == null || refreshEntity.status != "200" || refreshEntity.data == null)
                {
                    return refreshRes;
                }
                // The new tokens replace the static ones before the retry, because
                // SendJsonPostRequestWithJWT reads currentAccessJWT when it builds the header.
                UserAndSoftInfo.currentAccessJWT = refreshEntity.data.accessToken;
                UserAndSoftInfo.currentRefreshJWT = refreshEntity.data.refreshToken;
                // Retries through this same method with the same arguments, so a successful retry
                // returns that reply body.
                return SendAutoJsonRequest(urlStr, body, timeout);

            }
            else if(res=="402")
            {
                // "402" is returned without any refresh; the fall-through below returns every
                // other reply unchanged too.
                return res;
            }
            return res;
        }
        /// <summary>
        /// Resolves the URL by interface name through GlobalManager, sends the body with the
        /// automatic token handling, and parses the reply into ReturnDataModelNew.
        /// </summary>
        public static ReturnDataModelNew SendRequest(string interfacename, string body, int timeout = 10000)
        {
            try
            {
                string url = GlobalManager.instance.get143APIUrl(interfacename);
                // Sentinel replies such as "402" or "网络连接异常" cannot be read as this model, so the
                // exception drops to the catch below.
                return JsonConvert.DeserializeObject<ReturnDataModelNew>(NetRequestHelper.SendAutoJsonRequest(url, body, timeout));
            }
            catch (Exception ex) {
                // Every failure yields a new default model rather than null, so callers get no
                // error detail and must test the model's own fields.
                return new ReturnDataModelNew();
            }
        }

        /// <summary>
        /// JSON发送请求(含JWT验证)
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="json"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static string SendJsonPostRequestWithJWT(string urlStr, string json, int timeout = 10000)
        {
            // As in the other senders, a null json throws here before the try block and reaches
            // the caller.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
            try
            {
                System.IO.Stream reqStream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                // The token is read when the request is built, which is what lets
                // SendAutoJsonRequest's retry pick up a token it has just refreshed.
                request.Headers.Add("accessToken", UserAndSoftInfo.currentAccessJWT);
                request.Timeout = timeout;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                else 
                {
                    // Expect100Continue is turned off only when no proxy is set; with a proxy the
                    // ServicePoint keeps its default.
                    request.ServicePoint.Expect100Continue = false;
                }
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                // Write-stage failures are logged and return the sentinel, never "401" or "402",
                // so they trigger no refresh.
                try
                {
                    reqStream = request.GetRequestStream();
                    reqStream.Write(bytes, 0, bytes.Length);
                    reqStream.Close();
                }
                catch (WebException ex)
                {
                    LogHelper.ErrorLog("后台接口", ex);
                    if (reqStream != null) reqStream.Close();
                    reqStream = null;
                    request = null;

                    return "网络连接异常";//HTTP请求写入异常
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("后台接口", ex);
                    if (reqStream != null) reqStream.Close();

                    request = null;

                    return "网络连接异常";
                }

                StreamReader reader = null;
                // GetResponse raises a WebException for error statuses such as 401, and the outer
                // catch turns that into a status string.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string responseResult = reader.ReadToEnd();
                response.Close();

                return responseResult;
            }
            catch(WebException ex)
            {
                // Response is null when no HTTP reply arrived, for example on a timeout or refused
                // connection. That case returns "402", the same as a real 402, so
                // SendAutoJsonRequest returns it without refreshing.
                var res = (HttpWebResponse)ex.Response;
                if (res == null)
                {
                    return "402";
                }
                // The status is read before Close releases the error response.
                HttpStatusCode status = res.StatusCode;
                res.Close();
                // 401 becomes "401", which drives the refresh, and 402 becomes "402". Any other
                // status gives the sentinel. Exceptions that are not WebException are not caught
                // here and reach the caller.
                if (status == HttpStatusCode.Unauthorized)
                {
                    return "401";
                }
                else if (status == HttpStatusCode.PaymentRequired)
                {
                    return "402";
                }
                return "网络连接异常";//HTTP请求写入异常
            }
        }
        /// <summary>
        /// 公共获取JWT接口，获取成功后保存JWT并更新当前token
        /// </summary>
        /// <param name="userID">为空时取游客的JWT；本地登录后传用户ID，取该用户的JWT（按用户ID另存，不覆盖游客的）</param>
        /// <returns></returns>
        public static string getJWT(string userID="")
        {
            // The URL is looked up under the interface name "getJwt".
            string Url = GlobalManager.instance.get143APIUrl("getJwt");
            string clientVersion= UserAndSoftInfo.clientversion;
            string operatingSystem = SystemHelper.GetSystemVersion();
            string ip = NetWorkHelper.GetAddressIP();
            string deviceId = SystemHelper.GetDeviceID();
            string resolution = SystemHelper.getResolution();

            // The values sit between quotes with no escaping, so none may contain a double quote
            // or backslash if the text is to stay valid JSON. For example, an empty userID gives
            // "userId":"". The text goes through SystemHelper.getSign before sending.
            string body = SystemHelper.getSign("{\"userId\":\"" + userID + "\",\"clientVersion\":\"" + clientVersion + "\",\"operatingSystem\":\"" + operatingSystem + "\",\"ip\":\"" + ip + "\",\"deviceId\":\"" + deviceId + "\",\"resolution\":\"" + resolution + "\"}");
            // The request carries no token header, since this is the call that obtains the first
            // token pair.
            string res = NetRequestHelper.SendJsonPostRequest(Url, body);
            // A network failure is passed back as the same sentinel text.
            if (res == "网络连接异常")
            {
                return res;
            }
            else
            {
                try
                {
                    JWTModel jsonEntity = JsonConvert.DeserializeObject<JWTModel>(res);
                    // Only status "200" stores anything. The pair is saved through
                    // SystemHelper.saveJWT and becomes the current pair for later token requests,
                    // and the raw reply text is returned.
                    if (jsonEntity.status == "200")
                    {
                        SystemHelper.saveJWT(jsonEntity.data, userID);
                        UserAndSoftInfo.currentAccessJWT = jsonEntity.data.accessToken;
                        UserAndSoftInfo.currentRefreshJWT = jsonEntity.data.refreshToken;
                        return res;
                    }
                }
                catch (Exception ex)
                {
                    // An empty or malformed reply, including a null entity or data, lands here and
                    // is reported as the network sentinel.
                    return "网络连接异常";
                }
                // A parsed reply whose status is not "200" is also reported as the network
                // sentinel, so callers cannot tell it apart from a connection failure.
                return "网络连接异常";
            }   
        }
        /// <summary>
        /// 发送系统公告Get请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string SendNoticeRequest(string url)
        {
             try {   
                 //创建一个请求
                 HttpWebRequest request =
                     (HttpWebRequest)WebRequest.Create(url);
                 // This is a plain GET with a fixed 5000 ms timeout and no token header. The
                 // content type is set even though no body is sent.
                 request.Method = "GET";
                 request.ContentType = "application/json";
                 request.Accept = "*/*";
                 request.Timeout = 5000;
                 request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                 request.ServicePoint.Expect100Continue = false;//加快载入速度 
                 //禁止缓存
                 HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                 request.CachePolicy = noCachePolicy;
                 WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                 if (proxy != null)
                 {
                     //设置代理服务器 
                     request.Proxy = proxy;
                 }

                 //返回值赋给response。
                 HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                 //创建一个Stream。赋值是返回的数据流  
                 Stream stream = response.GetResponseStream();

                 // With no encoding given, StreamReader defaults to UTF-8 and switches only if the
                 // stream starts with a byte-order mark.
                 StreamReader streamReader = new StreamReader(stream);
                 //从buffer当中读出数据.  
                 string tmpResult = streamReader.ReadToEnd();

                 //释放。  
                 response.Close();
                 streamReader.Close();
                 return tmpResult;
             }
             catch (System.Exception ex)
             {
                 // This method's failure text is "网络异常", which differs from the "网络连接异常" used
                 // elsewhere, so callers must compare against this exact string.
                 return "网络异常";
             }
        }
        /// <summary>
        /// 刷新JWT
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string refreshJWT(string url, string body = "")
        {
            // The default empty body gives zero bytes, so ContentLength is 0 and nothing is
            // written.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
            try
            {
                System.IO.Stream reqStream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                request.Timeout = 5000;
                // The header is named accessToken but carries the refresh token; the server tells
                // the two apart by its value.
                request.Headers.Add("accessToken", UserAndSoftInfo.currentRefreshJWT);
                // This method uses its own user agent string rather than the one shared by the
                // other methods.
                request.UserAgent = "Mozilla-Firefox-Spider(Wenanry)";
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                try
                {
                    reqStream = request.GetRequestStream();
                    reqStream.Write(bytes, 0, bytes.Length);
                    reqStream.Close();
                }
                catch (WebException ex)
                {
                    LogHelper.ErrorLog("后台接口", ex);
                    if (reqStream != null) reqStream.Close();
                    reqStream = null;
                    request = null;

                    return "网络连接异常";//HTTP请求写入异常
                }
                catch (Exception ex)
                {
                    LogHelper.ErrorLog("后台接口", ex);
                    if (reqStream != null) reqStream.Close();

                    request = null;

                    return "网络连接异常";
                }

                StreamReader reader = null;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The reply is decoded as UTF-8 and returned raw, for SendAutoJsonRequest to parse
                // as JWTModel.
                reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8"));
                string responseResult = reader.ReadToEnd();
                response.Close();

                return responseResult;
            }
            catch (WebException ex)
            {
                // Only a real 402 reply becomes "402". Unlike SendJsonPostRequestWithJWT, no reply
                // at all and any other status, including 401, are logged and returned as the
                // sentinel. The error response is closed in every case.
                var res = (HttpWebResponse)ex.Response;
                bool paymentRequired = res != null && res.StatusCode == HttpStatusCode.PaymentRequired;
                if (res != null) res.Close();
                if (paymentRequired)
                {
                    return "402";
                }
                else
                {
                    LogHelper.ErrorLog("后台接口", ex);
                    return "网络连接异常";//未知异常
                }
            }
        }

        /// <summary>
        /// 透过代理请求资源
        /// </summary>
        /// <param name="url">url地址</param>
        /// <returns>请求后返回的结果</returns>
        public static string GetNetRequest(string url)
        {
            try
            {
                // The method stays at the default GET, and the current access token is sent in the
                // header.
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);//创建到服务器的连接
                myRequest.Timeout = 5000;//设置服务器等待时间，5秒
                myRequest.Headers.Add("accessToken", UserAndSoftInfo.currentAccessJWT);
                myRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    myRequest.Proxy = proxy;
                }
                //服务器返回 
                HttpWebResponse res = (HttpWebResponse)myRequest.GetResponse();
                StreamReader readStream = null;
                readStream = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                string callback = readStream.ReadToEnd();
                // Closing the response releases the connection; the text has already been read in
                // full.
                res.Close();
                return callback;
            }
            catch (Exception ex)
            {
                // Every failure returns "" without logging, so an empty reply body and a failed
                // request look the same.
                return "";
            }

        }
        /// <summary>
        /// Http协议中的Get请求
        /// </summary>
        /// <param name="Url">主url(没有get参数)</param>
        /// <param name="postDataStr">get请求参数</param>
        /// <returns></returns>
        public static string HttpGet(string Url, string postDataStr)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                request.Timeout = 5000;
                request.Headers.Add("accessToken", UserAndSoftInfo.currentAccessJWT);
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream, System.Text.Encoding.UTF8);
                string retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();
                // The check is case-sensitive and matches only the exact text "<html>", so
                // "<HTML>" or "<html lang=...>" pass through. The thrown exception is caught
                // below, logged and turned into "".
                if (retString.Contains("<html>"))
                {
                    //与服务端的通讯被上网行为管理软件拦截，请联系网管！
                    throw new Exception("与服务端的通讯被上网行为管理软件拦截，请联系网管！");
                }
                return retString;
            }
            catch (Exception ex)
            {
                // Every failure, including the intercepted-page case, is logged with the full URL
                // and answered with "".
                LogHelper.ErrorLog(typeof(NetRequestHelper).ToString() + ".HttpGet方法中，请求连接：" + Url + (postDataStr == "" ? "" : "?") + postDataStr, ex);
                return "";
            }
           
        }

        /// <summary>
        /// Http协议中的Post请求
        /// </summary>
        /// <param name="Url">Url请求地址</param>
        /// <param name="postDataStr">post的数据流，发送Post请求时在页面放置的隐藏字段</param>
        /// <returns></returns>
        public static string HttpPost(string Url, string postDataStr)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Timeout = 5000;
                // ContentLength is the character count, which matches because the ASCII writer
                // below emits one byte per character, with '?' for any non-ASCII one.
                request.ContentLength = postDataStr.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                writer.Write(postDataStr);
                // Flush pushes the writer's buffered text into the request stream before
                // GetResponse; otherwise fewer bytes than ContentLength would be sent.
                writer.Flush();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // The Content-Encoding header value is passed to Encoding.GetEncoding as a
                // character-set name. When the header is absent or empty, UTF-8 is used.
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码  
                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                string responseText = reader.ReadToEnd();

                return responseText;
            }
            catch (Exception ex)
            {
                // Every failure is replaced by a new exception with a fixed message, and the
                // original exception is not attached as its inner exception.
                throw new Exception("服务器连接异常,请您先检查网络状态！");
            }
        }
        #endregion;

        #region 下载文件
        /// <summary>
        /// 下载文件到内存流
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static MemoryStream DownloadFile(string url)
        {
            try
            {
                HttpWebRequest request1 = (HttpWebRequest)WebRequest.Create(url);
                request1.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request1.Proxy = proxy;
                }
                HttpWebResponse res = (HttpWebResponse)request1.GetResponse();
                Stream s = request1.GetResponse().GetResponseStream();

                // The body is copied in 1024-byte chunks until Read returns 0; for example, a
                // 2500-byte body is read as 1024, 1024 and 452. The returned MemoryStream is left
                // at its end, so callers must reset Position to 0 before reading it.
                MemoryStream localFileStream = new MemoryStream();
                byte[] b = new byte[1024];
                int tmp = 0;  //临时文件字节长度 
                tmp = s.Read(b, 0, 1024);
                while (tmp > 0)
                {
                    localFileStream.Write(b, 0, tmp);
                    tmp = s.Read(b, 0, 1024);
                }
                s.Close();

                return localFileStream;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(null, ex);
                // Failures are logged and give null, so callers must check for null before using
                // the stream.
                return null;
            }

        }

        /// <summary>
        /// 下载文件到本地临时文件(文件路径加.tmp)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static ResultTypeEnum DownloadFile(string url, string filepath)
        {
            FileStream localFileStream;
            int len = 1024;
            // The data goes to filepath plus ".tmp"; for example, "C:\d\a.zip" is written to
            // "C:\d\a.zip.tmp". This method leaves the data under that name and does not move it
            // to filepath.
            string path = filepath + ".tmp";
            if(File.Exists(path))
            {
                File.Delete(path);
            }
            // The file is created outside the try block, so a bad path or a locked file throws to
            // the caller instead of returning Error.
            localFileStream = new FileStream(path, FileMode.Create);  //创建本地文件 

            try
            {
                HttpWebRequest request1 = (HttpWebRequest)WebRequest.Create(url);
                request1.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    request1.Proxy = proxy;
                }
                HttpWebResponse res = (HttpWebResponse)request1.GetResponse();
                Stream s = request1.GetResponse().GetResponseStream();

                byte[] b = new byte[len];
                int tmp = 0;  //临时文件字节长度 
                // The same chunk loop as the in-memory overload, writing straight to the temporary
                // file.
                tmp = s.Read(b, 0, len);
                while (tmp > 0)
                {
                    localFileStream.Write(b, 0, tmp);
                    tmp = s.Read(b, 0, len);
                }

                localFileStream.Close();
                s.Close();

                return ResultTypeEnum.OK;
            }
            catch (Exception ex)
            {
                // On failure the file is closed and any partial .tmp file is left in place before
                // Error is returned.
                localFileStream.Close();
                LogHelper.ErrorLog(null, ex);
                return ResultTypeEnum.Error;
            }

        }
        #endregion;

        #region 发送报文
        /// <summary>
        /// 调用接口
        /// </summary>
        /// <param name="url"></param>
        /// <param name="serviceId">服务编号</param>
        /// <param name="businessContentInstance">业务数据报文实体类</param>
        /// <returns></returns>
        public static tiripPackage SendEncryptRequest<T>(string url, string serviceId, T businessContentInstance)
        {
            #region 获取秘钥token与key
            string keyToken = "";
            // GetChangeKey returns the key and passes the token back through the out parameter;
            // both are needed before the envelope can be built.
            string keyStr = GetTokenOrKey.GetChangeKey(url, out keyToken);
            #endregion

            #region 创建标准请求报文实体
            string TOKEN = keyToken;
            string USERNAME = UserAndSoftInfo.userName;
            // The key is lowercased before it is used for AES.
            string key = keyStr.ToLower();
            identity identity = new identity()
            {
                serviceId = serviceId,
                TOKEN = TOKEN,
                USERNAME = USERNAME
            };
            #endregion

            #region 创建业务数据
            // The business object is serialized to XML and then AES-encrypted with that key, and
            // the result becomes the envelope's businessContent.
            string businessContentXML = XmlHelper.Serializer<T>(businessContentInstance);
            string Base64BSContentXML = EncryptHelper.AESEncrypt(businessContentXML, key);
            #endregion

            #region 创建标准请求报文
            tiripPackage tiripPackage = new tiripPackage()
            {
                identity = identity,
                jm = "1",
                businessContent = Base64BSContentXML
            };
            #endregion

            #region 调用后台接口
            // The whole envelope is serialized to XML and posted through SendPostRequest, so it is
            // sent as text/xml and the reply is read as GBK.
            string requestPackageString = XmlHelper.Serializer<tiripPackage>(tiripPackage);
            string responsePackageString = SendPostRequest(url, requestPackageString);//调用接口
            #endregion

            #region 解析返回报文
            // The reply string, including any sentinel text from SendPostRequest, goes straight to
            // XmlHelper.DESerializer, and the businessContent in the reply is not decrypted here.
            tiripPackage responseTiripPackageInstance = XmlHelper.DESerializer<tiripPackage>(responsePackageString);
            #endregion

            return responseTiripPackageInstance;
        }
        #endregion

        /// <summary>
        /// 从返回结果中取出token
        /// </summary>
        /// <param name="keyStr"></param>
        /// <returns></returns>
        public static string GetToken(string keyStr)
        {
            string Token = "";
            try
            {
                string XmlContent = string.Empty;
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(keyStr);
                // A missing returnCode node or malformed XML throws and leaves Token empty, so ""
                // is returned. A returnCode other than "00000000" also returns "".
                XmlNode xn0 = xDoc.SelectSingleNode("//returnCode");
                if (xn0.InnerText != "00000000")
                {
                    return string.Empty;
                }
                // The "//" path takes the first TOKEN element anywhere in the document.
                XmlNode xn = xDoc.SelectSingleNode("//TOKEN");
                Token = xn.InnerText;
            }
            catch (Exception ex)
            {

            }
            return Token;
        }

        /// <summary>
        /// 从返回结果中取出key
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static string GetSSKey(string xmlString)
        {
            string SSKey = "";
            string base64 = "";

            try
            {
                string XmlContent = string.Empty;
                XmlDocument xDoc = new XmlDocument();
                xDoc.LoadXml(xmlString);
                XmlNode xn0 = xDoc.SelectSingleNode("//returnCode");
                // Only a returnCode of "00000000" lets the method read businessContent; any other
                // value returns string.Empty.
                if (xn0.InnerText != "00000000")
                {
                    return string.Empty;
                }
                XmlNode xn = xDoc.SelectSingleNode("//businessContent");
                base64 = xn.InnerText;

                string base64Decoded = Base64.DecodeBase64(base64);
            }
            catch (Exception ex)
            {
                string v = ex.ToString();
                return null;
            }
            // The businessContent text is returned as found in the XML. Any exception, such as
            // from a missing node or bad XML, gives null, which callers must tell apart from
            // string.Empty.
            return base64;
        }
        #region https
        //证书验证回调
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // A certificate is accepted only when the chain and name checks report no SSL policy
            // errors.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// Http协议中的Post请求
        /// </summary>
        /// <param name="Url">Url请求地址</param>
        /// <param name="refererUrl">来源地址</param>
        /// <param name="cookies">请求携带的cookie</param>
        /// <param name="outCookie">返回的cookie</param>
        /// <returns></returns>
        public static string HttpPostWithInfos(string Url, string refererUrl, string cookies, ref string outCookie)
        {
            try
            {
               
                // 设置HttpWebRequest
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko";
                request.Method = "POST";
                request.ContentType = "";
                // Spaces are trimmed from the caller's cookies, then two cookies with empty values
                // are appended. The caller's string should end with ";" to keep them separate; for
                // example, "a=1;" becomes "a=1;CASPRIVACY=;TGC=;".
                request.Headers.Add("Cookie", cookies.Trim(new char[1] { ' ' }) + "CASPRIVACY=;TGC=;");
                request.Headers.Add("X-Requested-With", "XMLHttpRequest");
                request.Accept = "*/*";
                request.Headers.Add("Accept-Language", "zh-Hans-CN, zh-Hans; q=0.5");
                // ContentLength is 0, and the stream opened below has nothing written to it.
                request.ContentLength = 0;
                // The Host header is fixed, whatever host Url names.
                request.Host = "etax.beijing.chinatax.gov.cn";
                request.Referer = refererUrl;
                request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko";
                request.KeepAlive = true;

                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    //设置代理服务器 
                    request.Proxy = proxy;
                }

                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                writer.Flush();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // outCookie receives the raw Set-Cookie header, or null when there is none. When
                // several are present, WebHeaderCollection.Get joins them with commas.
                outCookie = response.Headers.Get("Set-Cookie");

                string encoding = response.ContentEncoding;

                // The same fallback as HttpPost: the Content-Encoding value is used as a
                // character-set name, with UTF-8 when it is empty.
                if (encoding == null || encoding.Length < 1)

                {

                    encoding = "UTF-8"; //默认编码  

                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));

                string responseText = reader.ReadToEnd();

                return responseText;
            }
            catch (Exception ex)
            {
                // Failures are rethrown to the caller rather than turned into a return value.
                throw ex;
            }
        }
        /// <summary>
        /// Http协议中的Post请求
        /// </summary>
        /// <param name="Url">Url请求地址</param>
        /// <param name="cookies">请求携带的cookie</param>
        /// <param name="outCookie">返回的cookie</param>
        /// <param name="data">post的数据</param>
        /// <param name="statuscode">请求失败时的状态码</param>
        /// <returns></returns>
        public static string HttpPostCALogin(string Url, string cookies, ref string outCookie,string data, ref string statuscode)
        {
            try
            {
                // The body is ASCII-encoded, and ContentLength is taken from the byte count.
                byte[] dataBytes = Encoding.ASCII.GetBytes(data);
                HttpWebRequest Req = (HttpWebRequest)WebRequest.Create(Url);
                Req.Method = "POST";
                Req.Headers.Add("Cookie", cookies.Trim(new char[1] { ' ' }));
                Req.Headers.Add("Cache-Control", "no-cache");
                Req.Accept = "text/html, application/xhtml+xml, image/jxr, */*";
                Req.Headers.Add("Accept-Language", "zh-Hans-CN, zh-Hans; q=0.5");
                Req.Host = "etax.beijing.chinatax.gov.cn";
                // The Referer is set to the target URL itself.
                Req.Referer = Url;
                Req.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko";
                Req.Timeout = 5000;
                Req.ContentType = "application/x-www-form-urlencoded";
                Req.ContentLength = dataBytes.Length;
                Req.KeepAlive = true;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();

                if (proxy != null)
                {
                    //设置代理服务器 
                    Req.Proxy = proxy;
                }
                Stream stream = Req.GetRequestStream();
                stream.Write(dataBytes, 0, dataBytes.Length);
                stream.Close();
                HttpWebResponse response;
                // For an error status, the error response is still used, so its body and cookies
                // are read. statuscode is set only on this path, to the HttpStatusCode name, for
                // example "NotFound". When there is no response at all, the null dereference drops
                // to the outer catch.
                try
                {
                    response = (HttpWebResponse)Req.GetResponse();
                }
                catch (WebException ex)
                {
                    response = (HttpWebResponse)ex.Response;
                    statuscode = response.StatusCode.ToString();
                }
                var responseStream = response.GetResponseStream();
                outCookie = response.Headers.Get("Set-Cookie");
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)

                {

                    encoding = "UTF-8"; //默认编码  

                }
                string retString;
                // A gzip body is decompressed here by hand. The reader then detects the character
                // set from a byte-order mark and falls back to UTF-8.
                if (encoding.Contains("gzip"))
                {
                    using (var stream2 = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress))
                    {
                        var streamReader = new StreamReader(stream2, true);
                        retString = streamReader.ReadToEnd();
                    }
                }
                else
                {
                    // Otherwise, the character set comes from the response's CharacterSet.
                    var streamReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(response.CharacterSet));
                    retString = streamReader.ReadToEnd();

                }
                return retString;
            }
            catch (Exception ex)
            {
                // As in HttpPostWithInfos, failures go back to the caller as exceptions.
                throw ex;

            }
        }
        #endregion
    }
}

/*
 * Sends HTTP requests with HttpWebRequest and returns the reply body as text without throwing: a
 * failure inside the request block is logged through LogHelper and replaced by a fixed error
 * string, so callers must check the text. Each method uses a 5-second timeout, the
 * ProxySettingHelper proxy when one is set, no caching and no 100-continue handshake.
 * PostJsonWithJWT adds token headers. When the reply reports status 303 or 401, it calls
 * refreshJWT, stores the new tokens in UserAndSoftInfo and calls itself again, counting attempts
 * in the instance field retryCount.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.Windows.Forms;
using DALMEVIA.VALMENO.Framework;
using Newtonsoft.Json;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 请求类型
    /// </summary>
    public class RequestPost
    {
        /// <summary>
        /// Holds the attempts left for PostJsonWithJWT's refresh-and-resend. Every call on this
        /// instance shares it. It is decremented on each resend and set back to 3 when a reply is
        /// finally returned.
        /// </summary>
        private int retryCount = 3;
        /// <summary>
        /// 发送通知请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string SendNoticeRequest(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                request.Timeout = 5000;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                // Turns off the Expect: 100-continue handshake, so the request goes out without
                // waiting for the server's go-ahead.
                request.ServicePoint.Expect100Continue = false;
                // Neither reads from nor stores into the local cache, so every call reaches the
                // server.
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;

                // GetResponse throws WebException for non-success HTTP statuses as well as for
                // connection errors; both end in the catch below.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string returnstr = sr.ReadToEnd();
                //关闭连接和流
                response.Close();
                sr.Close();
                return returnstr;
            }
            catch (Exception e)
            {
                LogHelper.ErrorLog("后台接口", e);
                // Returns this fixed text in place of a body, so callers can tell failure from
                // success only by content.
                return "网络异常";
            }
        }
        /// <summary>
        /// XML格式参数请求
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="strXML"></param>
        /// <returns></returns>
        public string SendPostRequest(string urlStr, string strXML)
        {
            // Encoding happens before the try, so a null strXML throws ArgumentNullException to
            // the caller instead of being caught.
            byte[] bytes = Encoding.UTF8.GetBytes(strXML);
            try
            {
                Stream stream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.Accept = "*/*";
                request.Timeout = 5000;
                request.UserAgent = "Mozilla-Firefox-Spider(Korvale)";
                // ContentLength must equal the number of bytes written below, which is the UTF-8
                // byte length, not the character count.
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                // These inner handlers cover only opening and writing the request body. Failures
                // while getting or reading the response fall to the outer catch.
                try
                {
                    stream = request.GetRequestStream();
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
                catch (WebException we)
                {
                    LogHelper.ErrorLog("后台接口", we);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    stream = null;
                    request = null;
                    return "网络连接异常";
                }
                catch (Exception e)
                {
                    LogHelper.ErrorLog("后台接口", e);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    request = null;
                    return "网络连接异常";
                }

                // GetResponse sends the request and waits for the reply. The body is always
                // decoded as UTF-8, whatever charset the response declares.
                string result = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("后台接口", ex);
                return "网络连接异常";
            }
        }
        /// <summary>
        /// JSON格式参数请求
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public string PostJson(String urlStr, String json)
        {
            // Follows the same steps as SendPostRequest with a JSON content type; a null json
            // likewise throws before the try.
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            try
            {
                Stream stream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                request.Timeout = 5000;
                request.UserAgent = "Mozilla-Firefox-Spider(Korvale)";
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                try
                {
                    stream = request.GetRequestStream();
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
                catch (WebException we)
                {
                    LogHelper.ErrorLog("后台接口", we);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    stream = null;
                    request = null;
                    return "网络连接异常";
                }
                catch (Exception e)
                {
                    LogHelper.ErrorLog("后台接口", e);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    request = null;
                    return "网络连接异常";
                }

                string result = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();
                return result;

            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("后台接口", ex);
                return "网络连接异常";
            }
        }
        /// <summary>
        /// JSON格式参数请求（带登录信息）
        /// </summary>
        /// <param name="urlStr"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public string PostJsonWithJWT(string urlStr, string json, string accessToken, string refreshToken)
        {
            // Follows the same flow as PostJson, adds the two token headers, and then refreshes
            // and resends when the reply body signals a rejected session.
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            try
            {
                Stream stream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlStr);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                request.Timeout = 5000;
                request.UserAgent = "Mozilla-Firefox-Spider(Korvale)";
                request.ContentLength = bytes.Length;
                request.Headers.Add("accessToken", accessToken);
                request.Headers.Add("refreshToken", refreshToken);
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                try
                {
                    stream = request.GetRequestStream();
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
                catch (WebException we)
                {
                    LogHelper.ErrorLog("后台接口", we);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    stream = null;
                    request = null;
                    return "网络连接异常";
                }
                catch (Exception e)
                {
                    LogHelper.ErrorLog("后台接口", e);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    request = null;
                    return "网络连接异常";
                }

                string result = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();

                // Matches the status inside the JSON body as exact text, so the field must be a
                // quoted string with no spaces, such as "status":"401". A numeric 401 in the body
                // does not trigger a refresh, and an HTTP 401 status makes GetResponse throw
                // instead.
                if (result.Contains("\"status\":\"303\"") || result.Contains("\"status\":\"401\""))
                {
                    if (retryCount > 0)
                    {
                        // Builds the refresh request from a client description made by AppBLL,
                        // SystemHelper and NetWorkHelper, with eventType fixed to "0".
                        string requestUrl = GlobalManager.instance.get143APIUrl("refreshJwt");
                        GetJWTReqModel model = new GetJWTReqModel();
                        model.eventType = "0";
                        model.clientVersion = AppBLL.GetMainAppVersionNew();
                        model.operatingSystem = SystemHelper.GetSystemVersion();
                        model.ip = NetWorkHelper.GetAddressIP();
                        model.deviceId = SystemHelper.GetDeviceID();
                        // The refresh uses the tokens stored in UserAndSoftInfo, not the ones
                        // passed in. If refreshJWT returns its error text, deserialization throws
                        // and the outer catch returns the network-error text.
                        JWTModel data = JsonConvert.DeserializeObject<JWTModel>(refreshJWT(requestUrl, UserAndSoftInfo.currentAccessJWT, UserAndSoftInfo.currentRefreshJWT, JsonConvert.SerializeObject(model)));
                        // Only a "200" refresh replaces the tokens. Otherwise the resend below
                        // goes out with the same tokens and still uses up an attempt.
                        if (data.status == "200")
                        {
                            UserAndSoftInfo.currentAccessJWT = data.data.accessToken;
                            UserAndSoftInfo.currentRefreshJWT = data.data.refreshToken;
                            accessToken = data.data.accessToken;
                            refreshToken = data.data.refreshToken;
                        }
                        // The count drops before the recursive resend, so at most three refreshes
                        // follow the first request. For example, four 401 replies in a row give
                        // three refreshes, and the fourth reply is returned unchanged.
                        retryCount--;
                        return PostJsonWithJWT(urlStr, json, accessToken, refreshToken);
                    }
                }
                // Reached on success or once attempts run out; it restores the full budget for the
                // next call.
                retryCount = 3;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("后台接口", ex);
                return "网络连接异常";
            }
        }
        /// <summary>
        /// Posts the body to the refresh endpoint with both tokens as headers and returns the raw
        /// reply. The default empty body sends a zero-length request.
        /// </summary>
        public string refreshJWT(string url, string access, string refresh, string body = "")
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            try
            {
                Stream stream = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Accept = "*/*";
                request.Timeout = 5000;
                request.Headers.Add("accessToken", access);
                request.Headers.Add("refreshToken", refresh);
                request.UserAgent = "Mozilla-Firefox-Spider(Korvale)";
                request.ContentLength = bytes.Length;
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    request.Proxy = proxy;
                }
                request.ServicePoint.Expect100Continue = false;
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                try
                {
                    stream = request.GetRequestStream();
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
                catch (WebException we)
                {
                    LogHelper.ErrorLog("后台接口", we);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    stream = null;
                    request = null;
                    return "网络连接异常";
                }
                catch (Exception e)
                {
                    LogHelper.ErrorLog("后台接口", e);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                    request = null;
                    return "网络连接异常";
                }

                string result = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("后台接口", ex);
                return "网络连接异常";
            }
        }
    }
}

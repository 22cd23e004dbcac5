/*
 * Sends business requests to a server as JSON and returns the outcome as a ReturnDataModel. The
 * caller's content is wrapped in a RequestModel envelope with fixed head and body fields, posted
 * by SendPostRequest, and the ResponseModel envelope that comes back is unwrapped. When
 * GlobalManager's test mode is on and a canned value exists, WebServiceTestHelper's value is
 * returned and no network call is made. Transport results use "0000" for success, or else a
 * WebExceptionStatus number or "999"; NetErrorCode.GetErrorMsg turns those codes into text.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.Framework
{
    public class RequestDataHelper
    {
        /// <summary>
        /// Shared by all callers. When it is null or empty, each request falls back to
        /// GlobalManager's service URL.
        /// </summary>
        public static string ServerUrl { get; set; }

        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="business">接口编码</param>
        /// <param name="objReqContent">请求数据</param>
        /// <returns></returns>
        public static ReturnDataModel RequestData(string business, object objReqContent,int timeout = 5000)
        {
            // The object is serialized here and then carried as a string in body.content, so the
            // server receives JSON nested inside a string field.
            string strReqContent = JsonConvert.SerializeObject(objReqContent);

            return RequestData(business, strReqContent, timeout);
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="business">接口编码</param>
        /// <param name="strReqContent">请求数据</param>
        /// <returns></returns>
        public static ReturnDataModel RequestData(string business, string strReqContent, int timeout = 5000)
        {
            #region 如果本地测试模型打开，则直接取本地模拟数据返回
            // In test mode, an interface with no canned value, or with an empty one, falls through
            // to the real request below.
            if (GlobalManager.instance.IsWebServiceTestMode)
            {
                string retVal = WebServiceTestHelper.GetResponseValue(business);
                if (!string.IsNullOrEmpty(retVal))
                {
                    ReturnDataModel model = new ReturnDataModel();
                    // The test result reuses the success code, so callers cannot tell it apart
                    // from a real reply by code.
                    model.returnCode = "0000";
                    model.returnMsg = "本地测试模式";
                    model.content = WebServiceTestHelper.GetResponseValue(business);

                    return model;
                }
            }
            #endregion

            #region 正常请求逻辑
            RequestModel reqModel = new RequestModel();

            reqModel.head = new RequestHead();
            reqModel.head.appName = "client";
            reqModel.head.serverAppName = "etfc";
            reqModel.head.userName = "test";
            reqModel.head.sessionId = "";
            reqModel.head.business = business;
            // Local time, formatted with a 24-hour clock.
            reqModel.head.requestTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            reqModel.head.version = "1.0";

            reqModel.body = new RequestBody();

            reqModel.body.dataDesc = new RequestBodyDataDesc();
            // Compression, encryption and signing are all marked "0", with empty digest and
            // signature, so the content is sent as plain text.
            reqModel.body.dataDesc.zipCode = "0";
            reqModel.body.dataDesc.encryptCode = "0";
            reqModel.body.dataDesc.codeType = "UTF-8";
            reqModel.body.dataDesc.digesData = "";

            reqModel.body.signDesc = new RequestBodySignDesc();
            reqModel.body.signDesc.signCode = "0";
            reqModel.body.signDesc.signData = "";
            reqModel.body.signDesc.signKey = "";

            reqModel.body.content = strReqContent;
            string strReqData = JsonConvert.SerializeObject(reqModel);

            ReturnDataModel requestResult = SendPostRequest(string.IsNullOrEmpty(ServerUrl) ? GlobalManager.instance.GetServiceUrl() : ServerUrl, strReqData, timeout);
            ReturnDataModel returnModel = new ReturnDataModel();
            // The response envelope is parsed only when the transport succeeded.
            if (requestResult.returnCode == "0000")
            {
                // An unparsable body makes JsonConvert throw, and nothing here catches it. A body
                // that deserializes to null, such as an empty string, leaves every field of the
                // returned model null.
                ResponseModel respModel = JsonConvert.DeserializeObject<ResponseModel>(requestResult.content);
                if (respModel != null)
                {
                    returnModel.returnCode = respModel.head.returnCode;
                    returnModel.returnMsg = respModel.head.returnMsg;
                    returnModel.content = respModel.body.content;
                }
            }
            else
            {
                // On a transport failure, the code and message are passed on and content stays
                // null.
                returnModel.returnCode = requestResult.returnCode;
                returnModel.returnMsg = requestResult.returnMsg;
            }

            return returnModel;
            #endregion
        }

        /// <summary>
        /// 向服务器提交数据
        /// </summary>
        /// <param name="urlStr">地址</param>
        /// <param name="postJson">提交数据</param>
        /// <returns></returns>
        private static ReturnDataModel SendPostRequest(string urlStr, string postJson, int timeout = 5000)
        {
            ReturnDataModel returnModel = new ReturnDataModel();
            byte[] bs = Encoding.UTF8.GetBytes(postJson);

            try
            {
                Stream reqStream = null;
                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(urlStr);

                httpReq.Method = "POST";
                httpReq.ContentType = "application/json";
                httpReq.Accept = "*/*";
                // HttpWebRequest applies this timeout, in milliseconds, to both GetRequestStream
                // and GetResponse.
                httpReq.Timeout = timeout;
                httpReq.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;) eqjs_client";
                // The length is the UTF-8 byte count, not the character count; one Chinese
                // character takes three bytes.
                httpReq.ContentLength = bs.Length;
                httpReq.Headers.Add("accessToken", BLL.Model.UserAndSoftInfo.currentAccessJWT);

                #region 如果检测到所有的代理信息，则使用
                // A proxy is applied only when the settings helper returns one; otherwise the
                // request keeps its default proxy handling.
                WebProxy proxy = ProxySettingHelper.Instance().GetProxy();
                if (proxy != null)
                {
                    LogHelper.WriteLog("使用代理");
                    httpReq.Proxy = proxy;
                }
                #endregion

                // Failures while connecting or writing the body are reported here rather than in
                // the outer catch. A WebException's numeric status becomes the code, for example
                // ConnectFailure gives "2" and Timeout gives "14", which are the values
                // NetErrorCode recognizes.
                try
                {
                    //写数据
                    reqStream = httpReq.GetRequestStream();
                    reqStream.Write(bs, 0, bs.Length);
                    reqStream.Close();
                }
                catch (WebException webEx) // 错误处理
                {
                    if (reqStream != null) reqStream.Close();
                    reqStream = null;
                    httpReq = null;

                    LogHelper.ErrorLog("RequestDataHelper.SendPostRequest", webEx);

                    returnModel.returnCode = ((int)webEx.Status).ToString();
                    returnModel.returnMsg = string.Format("连接服务器失败({0})，请稍后重试。", returnModel.returnCode);
                    return returnModel;
                }
                catch (Exception  ex) // 错误处理
                {
                    if (reqStream != null) reqStream.Close();
                    httpReq = null;
                    LogHelper.ErrorLog("RequestDataHelper.SendPostRequest", ex);

                    returnModel.returnCode = "999";
                    returnModel.returnMsg = string.Format("连接服务器失败({0})，请稍后重试。", returnModel.returnCode);
                    return returnModel;
                }

                //读返回值
                StreamReader sr = null;
                string result;
                // GetResponse throws a WebException for non-success HTTP statuses. That exception
                // reaches the outer catch and becomes "999", not a status number.
                using (HttpWebResponse httpResp = (HttpWebResponse)httpReq.GetResponse())
                using (sr = new StreamReader(httpResp.GetResponseStream(), Encoding.UTF8))
                {
                    result = sr.ReadToEnd();
                }
                // "0000" here only means a reply was read; the business result comes from the
                // parsed response head.
                returnModel.returnCode = "0000";
                returnModel.returnMsg = string.Format("连接服务器正常", returnModel.returnCode);
                returnModel.content = result;

                return returnModel;
            }
            catch (Exception ex)
            {
                WebException respEx = ex as WebException;
                // Closing the error response releases its connection before the failure is
                // returned.
                if (respEx != null && respEx.Response != null) respEx.Response.Close();
                LogHelper.ErrorLog("RequestDataHelper.SendPostRequest", ex);

                returnModel.returnCode = "999";
                returnModel.returnMsg = string.Format("连接服务器失败({0})，请稍后重试。", returnModel.returnCode);
                return returnModel;
            }
        }
    }

    /// <summary>
    /// 网络错误码
    /// </summary>
    public class NetErrorCode
    {
        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static string GetErrorMsg(string errorCode)
        {
            // Codes other than the three cases, including "0000" and other WebExceptionStatus
            // numbers, return the default text.
            string errorMsg = "未知错误";

            switch (errorCode)
            {
                case "999":
                    errorMsg = "未定义错误，请查看日志。";
                    break;
                case "2":
                    errorMsg = "无法连接到远程服务器。";
                    break;
                case "14":
                    errorMsg = "客户端连接服务器超时。";
                    break;
            }

            return errorMsg;
        }
    }
}

/*
 * Methods exposed to pages as requestApp, which forward to framework helpers for AES encryption
 * and HTTP requests and return their results as strings.
 */
using System;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    class RequestEventHandler : JSEventHandler
    {
        /// <summary>
        /// AESEncrypt and AESDecrypt both use EncryptHelper.AESKey2, so text encrypted here
        /// decrypts with AESDecrypt.
        /// </summary>
        public String AESEncrypt(String content)
        {
            return EncryptHelper.AESEncrypt(content, EncryptHelper.AESKey2);
        }

        public String AESDecrypt(String content)
        {
            return EncryptHelper.AESDecrypt(content, EncryptHelper.AESKey2);
        }

        public String XMLPostRequest(String url, String requestBody)
        {
            // Passes a fixed timeout of 30000 to the helper; callers cannot change it.
            return NetRequestHelper.SendPostRequest(url, requestBody, 30000);
        }

        public String JsonGetRequest(String url, String requestBody)
        {
            return NetRequestHelper.GetNetRequest(url, requestBody);
        }

		public String JsonGetRequestFormUrlencoded(String url, String requestBody)
		{
            return NetRequestHelper.GetNetRequest_Form_Urlencoded(url, requestBody);
		}

        /// <summary>
        /// 用于对外访问
        /// </summary>
        /// <param name="Url">请求URL</param>
        /// <param name="reqParams">若有参数，参数格式为 para1=1&amp;para2=2</param>
        /// <returns></returns>
        public String httpGet(String Url, String reqParams)
        {
            return NetRequestHelper.HttpGet(Url, reqParams);
        }

        /// <summary>
        /// 统一RequestData
        /// </summary>
        /// <param name="business"></param>
        /// <param name="strReqContent"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public String RequestData(String business, String strReqContent, int timeout = 5000)
        {
            // timeout defaults to 5000 when omitted and is passed through unchanged.
            ReturnDataModel returnDataModel = RequestDataHelper.RequestData(business, strReqContent, timeout);
            // Nulls in the helper's result become empty strings, so the JSON always carries three
            // string fields. A null returnMsg, for example, comes out as "returnMsg":"".
            return Newtonsoft.Json.JsonConvert.SerializeObject(new { returnCode = returnDataModel.returnCode ?? "", returnMsg = returnDataModel.returnMsg ?? "", content = returnDataModel.content ?? "" });
        }
    }
}

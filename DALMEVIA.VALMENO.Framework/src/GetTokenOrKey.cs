/*
 * Builds XML request packages, posts them to a service URL and reads token and key values from the
 * XML replies. GetChangeKey drives the sequence. GetTokenString sends the GetPublicKey package,
 * keeps the raw reply as key text and extracts a TOKEN from it. A random code is then encrypted
 * with that reply text and sent with the token through SendRequestChangeKey, and the method's
 * result comes from KeyChange.GetResString. Both packages share one shape: a ChangeKey serialized
 * to XML, Base64-encoded as businessContent and wrapped with an identity and a service id.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Framework
{
    public class GetTokenOrKey
    {
        /// <summary>
        /// The raw reply goes back through getKeyStr even when no token is found; an empty reply
        /// returns an empty token without parsing.
        /// </summary>
        public static string GetTokenString(string url, out string getKeyStr)
        {
            string requstStr = GetPublicKey();
            getKeyStr = NetRequestHelper.SendPostRequest(url, requstStr, 10000);
            if (getKeyStr == string.Empty)
            {
                return "";
            }

            string tokenStr = GetToken(getKeyStr);

            return tokenStr;
        }

        public static string GetPublicKey()
        {
            ChangeKey requestModel = new ChangeKey();
            // SS is left null in this first request; the second request carries the encrypted code
            // in SS.
            requestModel.SS = null;
            string xml = XmlHelper.Serializer(requestModel);

            string businessContent = EncryptHelper.Base64Encode(xml);

            identity identity = new identity();
            identity.USERNAME = UserAndSoftInfo.userName;
            identity.serviceId = "ZXTFPGL_HQGY";
            identity.TOKEN = null;

            tiripPackage packge = new tiripPackage();
            packge.businessContent = businessContent;
            packge.identity = identity;
            packge.jm = "0";
            string SendXmlString = XmlHelper.Serializer(packge);

            return SendXmlString;

        }

        private static string GetToken(string keyStr)
        {
            string token = "";
            try
            {
                string revAllXmlString = string.Empty;
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, LoadXml resolves no external resources referenced
                // by the reply.
                doc.XmlResolver = null;
                doc.LoadXml(keyStr);
                // A reply without returnCode makes xn null; the resulting exception is swallowed
                // and the token stays empty.
                XmlNode xn = doc.SelectSingleNode("//returnCode");
                if (xn.InnerText != "00000000")
                {
                    return string.Empty;
                }

                XmlNode xnBusiness = doc.SelectSingleNode("//TOKEN");
                 token = xnBusiness.InnerText;
                
            }
            catch (Exception)
            {
            }

            return token;
        }



        public static string GetChangeKey(string url, out string tokenStr)
        {
            string getKeyStr;
            tokenStr = GetTokenString(url, out getKeyStr);
            // When the reply equals this fixed error text, that text is returned in place of a key
            // and no exchange is attempted.
            if(getKeyStr== "网络连接异常")
            {
                return getKeyStr;
            }
            //随机产生一个48位的码
            string rndCode = KeyChange.GetRnd(48, false, true, false, false, string.Empty);
            //把产生的随机码传入后台之前要用后台传回来的PublicKey加密
            string newKey = KeyChange.Encrypt(rndCode, getKeyStr);
            string revString = SendRequestChangeKey(url, newKey, tokenStr);

            //判断返回的值是否有错
            string ss = GetSSKey(revString);

            // The returned key depends only on rndCode and the user name, not on the change-key
            // reply.
            string resKey = KeyChange.GetResString(rndCode, UserAndSoftInfo.userName);

            return resKey;
        }

        public static string SendRequestChangeKey(string urlStr, string newKey,string token)
        {
            string SendData = getChangeKey(newKey, token);

            return NetRequestHelper.SendPostRequest(urlStr, SendData, 10000);
        }

        private static string getChangeKey(string newKey, string token)
        {


            ChangeKey changeKey = new ChangeKey();
            changeKey.SS = newKey;

            string xml = XmlHelper.Serializer(changeKey);

            string businessContent = EncryptHelper.Base64Encode(xml);

            identity identity = new identity();
            identity.USERNAME = UserAndSoftInfo.userName;
            identity.serviceId = "ZXTFPGL_JHSS";
            identity.TOKEN = token;

            tiripPackage packge = new tiripPackage();
            packge.businessContent = businessContent;
            packge.identity = identity;
            packge.jm = "0";
            string SendXmlString = XmlHelper.Serializer(packge);

            return SendXmlString;
        }

        /// <summary>
        /// Returns an empty string for a non-success returnCode, null when parsing fails or a node
        /// is missing, and otherwise the businessContent text as received, still Base64.
        /// </summary>
        public static string GetSSKey(string xmlString)
        {
            string businessContent = "";
            try
            {
                string revAllXmlString = string.Empty;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlString);
                XmlNode xn = doc.SelectSingleNode("//returnCode");
                if (xn.InnerText != "00000000")
                {
                    return string.Empty;
                }

                XmlNode xnBusiness = doc.SelectSingleNode("//businessContent");
                businessContent = xnBusiness.InnerText;

                string modelStr = EncryptHelper.Base64Decode(businessContent);
            }
            catch (Exception e)
            {
                string log = e.ToString();
                return null;
            }

            return businessContent;
        }
    }
}

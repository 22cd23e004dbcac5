/*
 * Looks up a canned response for an interface code in Config\WebService.xml under the application
 * base directory. The file's root is expected to be WebService, with Interface children that carry
 * a Name attribute; the inner text of the first child whose Name matches is returned. A missing
 * file, no match, or a load or parse error all return an empty string, and errors are logged.
 */
using System;
using System.IO;
using System.Xml;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 本地测试接口返回值
    /// </summary>
    public class WebServiceTestHelper
    {
        /// <summary>
        /// 从本地配置中获取接口的模拟返回值
        /// </summary>
        /// <param name="business">接口编码</param>
        /// <returns></returns>
        public static string GetResponseValue(string business)
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\WebService.xml");
            if (!File.Exists(configPath))
            {
                return "";
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver set, the loader does not fetch external DTDs or entities that
                // the file refers to.
                doc.XmlResolver = null;
                doc.Load(configPath);
                // The path is relative to the document, so only Interface elements that are direct
                // children of a root named WebService are found.
                XmlNodeList nodes = doc.SelectNodes("WebService/Interface");
                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        XmlAttribute nameAttr = node.Attributes != null ? node.Attributes["Name"] : null;
                        // The comparison is ordinal and case-sensitive. A null business code is
                        // compared as an empty string, so it matches Name="".
                        if (nameAttr != null && string.Equals(nameAttr.Value, business ?? string.Empty))
                        {
                            // InnerText joins the text of all descendants, so any markup inside
                            // the element is dropped.
                            return node.InnerText;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog("获取本地测试接口返回值异常：" + business, ex);
            }

            return "";
        }
    }
}

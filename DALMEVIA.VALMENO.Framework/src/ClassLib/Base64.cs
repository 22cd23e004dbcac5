/*
 * Converts text to and from Base64 under a chosen character encoding, with UTF-8 overloads, and
 * reads a Base64 value out of an XML reply. Encode and decode catch conversion failures and return
 * the input unchanged, so callers cannot tell whether conversion happened. StringConvertXML parses
 * the XML, finds the named child of the SendMsgResult root and decodes its text as ISO-8859-1.
 */
using System;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    /// <summary>
    /// Base64编码，解码类
    /// </summary>
    public sealed class Base64
    {
        /// <summary>
        /// 按照指定预设的编码方式，将明文转换成Base64编码格式字符串
        /// </summary>
        /// <param name="encode">预设的编码方式</param>
        /// <param name="source">明文</param>
        /// <returns>Base64编码格式字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeBase64(Encoding encode, string source)
        {
            string result;
            // 将字符串转换成字节数组
            byte[] sourceByte = encode.GetBytes(source);
            // Only the Base64 step is guarded; GetBytes runs earlier, so a null source or encoding
            // throws to the caller.
            try
            {
                // 开始Base64编码
                result = Convert.ToBase64String(sourceByte);
            }
            catch
            {
                // 如果编码发生异常，就直接返回原字符串
                result = source;
            }
            return result;
        }

        /// <summary>
        /// 按照UTF8编码编码方式，将明文转换成Base64编码格式字符串
        /// </summary>
        /// <param name="source">明文</param>
        /// <returns>Base64编码格式字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeBase64(string source)
        {
            return Base64.EncodeBase64(Encoding.UTF8, source);
        }

        /// <summary>
        /// 按照指定预设的编码方式，将Base64编码格式字符串转换成明文
        /// </summary>
        /// <param name="encode">预设的编码方式</param>
        /// <param name="result">Base64编码格式字符串</param>
        /// <returns>明文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeBase64(Encoding encode, string result)
        {
            // Every path reassigns this, so the empty string is never returned.
            string source = "";
            try
            {
                // For example, "SGk=" gives bytes 0x48 0x69, which UTF-8 reads as "Hi"; passing
                // "Hi" throws FormatException (length not a multiple of four) and returns "Hi"
                // unchanged.
                byte[] resultByte = Convert.FromBase64String(result);
                // 编码方式字节转换
                source = encode.GetString(resultByte);
            }
            catch
            {
                // 如果编码或解码发生异常，就说明传递过来的字符串不是一个Base64格式字符串，那么就直接返回原字符串
                source = result;
            }
            return source;
        }

        /// <summary>
        /// 按照UTF8解码方式，将Base64编码格式字符串转换成明文
        /// </summary>
        /// <param name="result">Base64编码格式字符串</param>
        /// <returns>明文</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeBase64(string result)
        {
            return Base64.DecodeBase64(Encoding.UTF8, result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StringConvertXML(string resStr, string nodeStr)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(resStr);
            // If no node matches, xn is null and the next line throws NullReferenceException.
            XmlNode xn = doc.SelectSingleNode("SendMsgResult/" + nodeStr);
            // ISO-8859-1 maps each byte to one char, so any byte sequence converts.
            string name = Base64.DecodeBase64(Encoding.GetEncoding("ISO-8859-1"), xn.InnerText);
            return name;
        }
    }
}

/*
 * Provides stateless static helpers for random strings, name hashing and encryption. Encrypt takes
 * a server response XML and base64-decodes its businessContent into a second XML whose GY element
 * holds a public key. It converts that key with RSAPublicKeyJava2DotNet into the .NET RSAKeyValue
 * XML form, then RSA-encrypts the text. EncryptNew does Rijndael encryption with a caller key,
 * while GetRnd and GetResString build random and hashed strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Xml;
using System.Text;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// RSA公钥
    /// </summary>
    public class KeyChange
    {
        /// <summary>
        /// Builds the alphabet from custom plus the chosen sets, then picks each character with a
        /// fresh 4-byte random value reduced modulo the alphabet length. Example: with useNum only,
        /// a random value of 12345 gives index 5, so '5'. An empty alphabet makes the modulo divide
        /// by zero, and a null custom with no sets leaves str null; either exception is swallowed
        /// and the characters built so far are returned.
        /// </summary>
        public static string GetRnd(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
        {
            string sReturnValue = string.Empty;
            try
            {
                byte[] randomBytes = new byte[4];
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                string str = custom;
                if (useNum == true)
                { str += "0123456789"; }
                if (useLow == true)
                { str += "abcdefghijklmnopqrstuvwxyz"; }
                if (useUpp == true)
                { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
                if (useSpe == true)
                { str += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(randomBytes);
                    int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)str.Length);
                    sReturnValue += str.Substring(index, 1);
                }
            }
            catch (Exception ex)
            {
            }
            return sReturnValue;
        }

        /// <summary>
        /// 生成资源文件名称
        /// </summary>
        /// <param name="resString"></param>
        /// <param name="LoginName"></param>
        /// <returns></returns>
        public static string GetResString(string resString, string LoginName)
        {
            string sensitiveStr = string.Empty;
            try
            {
                // The combined text is lowercased before hashing, so inputs differing only in
                // letter case give the same result.
                string sTemp;
                sTemp = resString + LoginName;
                MD5 MD5 = new MD5CryptoServiceProvider();//实例化一个md5对像
                // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
                byte[] md5Value = MD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sTemp.ToLower()));
                // Each byte is written as uppercase hex without zero padding, so 0x0A adds "A" and
                // 0xFF adds "FF"; the 16 MD5 bytes yield 16 to 32 characters, which keeps
                // Substring(0, 16) in range.
                for (int i = 0; i < md5Value.Length; i++)
                {
                    // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符  
                    sensitiveStr += md5Value[i].ToString("X");
                }
                //返回资源文件名称
                return sensitiveStr.Substring(0, 16) ;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 非对称加密法加密：RSA
        /// </summary>
        /// <param name="toEncryptString"></param>
        /// <param name="publicKey"></param>
        /// <returns></returns>
        public static string Encrypt(string toEncryptString, string publicKey)
        {
            // A publicKey equal to this fixed connection-failure message is raised as an exception
            // instead of being parsed as XML.
            if (publicKey.Equals("服务器连接异常,请您先检查网络状态！"))
            {
                throw new Exception("服务器连接异常,请您先检查网络状态！");
            }

            // Parsing and node lookups sit outside the try, so malformed XML or a missing
            // businessContent or GY node throws to the caller; only the RSA step below returns ""
            // on failure.
            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(publicKey);
            XmlNode Node = xdoc.SelectSingleNode("//businessContent");
            string businessContent = Node.InnerText;

            string reBusinessContent = EncryptHelper.Base64Decode(businessContent);

            StringBuilder sb = new StringBuilder();
            XmlDocument xdoc2 = new XmlDocument();
            xdoc2.XmlResolver = null;
            xdoc2.LoadXml(reBusinessContent);
            XmlNode Node2 = xdoc2.SelectSingleNode("//GY");
            string GYNode = Node2.InnerText;

            publicKey = RSAPublicKeyJava2DotNet(GYNode);
            try
            {
                UnicodeEncoding ByteConverter = new UnicodeEncoding();

                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                RSA.FromXmlString(publicKey);

                // UnicodeEncoding gives UTF-16 little-endian bytes; the false argument selects
                // PKCS#1 v1.5 padding instead of OAEP, which caps the input at the key size in
                // bytes minus 11.
                byte[] DataToEncrypt = ByteConverter.GetBytes(toEncryptString);
                byte[] encryptedByteString = RSA.Encrypt(DataToEncrypt, false);
                string EncryptedData = Convert.ToBase64String(encryptedByteString);
                return EncryptedData;
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        
        //new Rijndael算法
        public  static string EncryptNew(string toEncrypt, string key)
        {
            // The key's UTF-8 bytes are used directly, so they must number 16, 24 or 32 or setting
            // Key throws. ECB takes no IV, so equal plaintexts under one key produce equal output.
            Byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
            Byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = rDel.CreateEncryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }
        

        /// <summary>
        /// 使用指定公钥参数进行RSA加密
        /// </summary>
        /// <returns></returns>
        private static byte[] RSAEncrypt(byte[] DataToEncrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            // Only a CryptographicException is turned into a null result; other exceptions
            // propagate.
            try
            {
                //创建一个RSA密钥对象  
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                RSA.ImportParameters(RSAKeyInfo);

                return RSA.Encrypt(DataToEncrypt, DoOAEPPadding);
            }
            catch (CryptographicException e)
            {
                return null;
            }
        }

        public static string RSAPublicKeyJava2DotNet(string publicKey)
        {
            // PublicKeyFactory parses the base64 DER SubjectPublicKeyInfo form;
            // ToByteArrayUnsigned drops the sign byte a BigInteger can carry, which the Modulus
            // and Exponent values in RSAKeyValue XML must not include.
            RsaKeyParameters publicKeyParam = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            return string.Format("<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
                Convert.ToBase64String(publicKeyParam.Modulus.ToByteArrayUnsigned()), Convert.ToBase64String(publicKeyParam.Exponent.ToByteArrayUnsigned()));
        }
    }
}

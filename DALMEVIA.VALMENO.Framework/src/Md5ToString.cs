/*
 * Computes MD5 or SHA-1 digests and renders them as uppercase hexadecimal. Strings are hashed from
 * their UTF-8 bytes; files go through HashFile, which hashes a stream via HashData and converts
 * the bytes with ByteArrayToHexString.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace DALMEVIA.VALMENO.Framework
{
    public class Md5ToString
    {
        public static string GetMD5ForString(string source)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(source);
            byte[] result = md5.ComputeHash(bytes, 0, bytes.Length);
            md5.Clear();
            string tmp = String.Empty;
            for (int i = 0; i < result.Length; i++)
            {
                // Convert.ToString in base 16 drops leading zeros, so each byte is padded to two
                // digits: 0x0A gives "a", then "0a", and is uppercased to "0A" at the end.
                tmp += Convert.ToString(result[i], 16).PadLeft(2, '0');
            }
            tmp = tmp.PadLeft(32, '0');
            return tmp.ToUpper();
        }

        #region MD5
        /// <summary>
        /// 计算文件的 MD5 值
        /// </summary>
        public static string MD5File(string fileName)
        {
            return HashFile(fileName, "md5");
        }

        /// <summary>
        /// 计算文件的哈希值
        /// </summary>
        public static string HashFile(string fileName, string algName)
        {
            // A missing file yields an empty string rather than an exception.
            if (!File.Exists(fileName))
            {
                return string.Empty;
            }

            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            byte[] hashBytes = HashData(fs, algName);
            fs.Close();
            return ByteArrayToHexString(hashBytes);
        }

        public static byte[] HashData(Stream stream, string algName = "md5")
        {
            if (algName == null)
            {
                throw new ArgumentNullException("algName 不能为 null");
            }
            HashAlgorithm hashAlg;
            // Names are matched ignoring case, so "SHA1" and "Md5" are accepted; any other name
            // throws.
            if (string.Compare(algName, "sha1", true) == 0)
            {
                hashAlg = SHA1.Create();
            }
            else if (string.Compare(algName, "md5", true) == 0)
            {
                hashAlg = MD5.Create();
            }
            else
            {
                throw new Exception("algName 只能使用 sha1 或 md5");
            }
            // ComputeHash reads from the stream's current position to its end and leaves the
            // stream open for the caller to close.
            return hashAlg.ComputeHash(stream);
        }
        public static string ByteArrayToHexString(byte[] buf)
        {
            string retstring = "";
            if (buf != null)
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    // X2 gives two uppercase digits per byte; a null array returns an empty
                    // string.
                    retstring += buf[i].ToString("X2");
                }
            }
            return retstring;
        }
        #endregion

    }
}

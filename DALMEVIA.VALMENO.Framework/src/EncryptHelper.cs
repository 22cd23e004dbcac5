/*
 * Symmetric encryption helpers that turn UTF-8 text into Base64 ciphertext and back, plus plain
 * Base64 conversion. Each call builds a fresh algorithm object through CreateAes or CreateDes.
 * These fix the mode and padding, derive the key bytes with FitKey, and fall back to a built-in
 * key when key is null. Encrypt and decrypt must get the same key string, because FitKey turns
 * equal strings into equal bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 加解密帮助类。
    /// AES：ECB、PKCS7，密钥为 key 的 UTF-8 字节（取前 32/24/16 字节，不足 16 字节补 0），结果为 Base64；
    /// key 为 null 时用本程序的默认密钥（app.config 中加密保存的地址即用它）。
    /// DES：CBC、PKCS7，密钥与向量为 key 的前 8 个 UTF-8 字节（不足补 0），结果为 Base64；key 为 null 时用默认密钥。
    /// </summary>
    public static class EncryptHelper
    {
        private const string DefaultAESKey = "DALMEVIA.VALMENO.Framework.AESKy";
        private const string DefaultDESKey = "DLMVVLMN";

        /// <summary>
        /// 管理用户登录时从服务端取得的交换密钥，浏览器的请求与应答用它加解密
        /// </summary>
        public static string AESKey2 = "";

        /// <summary>
        /// Picks the first size in sizes that the UTF-8 bytes can fill and truncates to it; shorter
        /// keys are zero-padded to the last size. For {32, 24, 16}, 20 bytes give their first 16,
        /// and 10 bytes give those 10 plus 6 zeros. Non-ASCII characters take several bytes each,
        /// so character count and byte count differ.
        /// </summary>
        private static byte[] FitKey(string key, int[] sizes)
        {
            byte[] raw = Encoding.UTF8.GetBytes(key);
            foreach (int size in sizes)
            {
                if (raw.Length >= size)
                {
                    byte[] fitted = new byte[size];
                    Array.Copy(raw, fitted, size);
                    return fitted;
                }
            }
            byte[] padded = new byte[sizes[sizes.Length - 1]];
            Array.Copy(raw, padded, raw.Length);
            return padded;
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = FitKey(key ?? DefaultAESKey, new[] { 32, 24, 16 });
            return aes;
        }

        public static string AESEncrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null and empty text come back unchanged, so no ciphertext is ever produced for
                // an empty string.
                return text;
            }
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string AESDecrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                // Input that is not valid Base64 throws FormatException. A wrong key usually shows
                // up as a CryptographicException from the padding check.
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static DES CreateDes(string key)
        {
            DES des = DES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            des.Key = FitKey(key ?? DefaultDESKey, new[] { 8 });
            // The IV is the same 8 bytes as the key, so the same text with the same key always
            // gives the same Base64.
            des.IV = des.Key;
            return des;
        }

        public static string DESEncrypt(string text, string key)
        {
            // Only null is passed through here. An empty string is encrypted to one block of
            // padding, 12 Base64 characters, which DESDecrypt turns back into an empty string.
            if (text == null)
            {
                return text;
            }
            using (DES des = CreateDes(key))
            using (ICryptoTransform encryptor = des.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string DESDecrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            using (DES des = CreateDes(key))
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string Base64Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}

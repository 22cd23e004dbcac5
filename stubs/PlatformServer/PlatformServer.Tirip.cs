// Stand-in for the platform server: the "tirip" XML channel (the POST to GetServerUrl("ServerUri")).
// A tiripPackage{identity{serviceId, USERNAME, TOKEN}, jm, businessContent, returnState} comes in;
// ZXTFPGL_HQGY hands out a token and this server's RSA public key (X.509, base64, in <GY>),
// ZXTFPGL_JHSS takes the client's random code RSA-encrypted with it and derives the session key the
// client derives (KeyChange.GetResString: the first 16 characters of the MD5 hex of rnd + user name);
// every other service comes with jm "1": its businessContent is AES-encrypted with that key and is
// answered by the method marked [Tirip(serviceId)], whose reply content goes back encrypted the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace PlatformServer
{
    /// <summary>Marks a handler of a tirip service: <c>string X(Call call, XElement content, string userName)</c>
    /// returns the reply's content xml (or null); throw BusinessException for a returnCode other than "00000000".</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class TiripAttribute : Attribute
    {
        public TiripAttribute(string serviceId) { ServiceId = serviceId; }
        public string ServiceId { get; }
    }

    public partial class PlatformServer
    {
        public const string TiripOk = "00000000";
        readonly RSACryptoServiceProvider _tiripRsa = new RSACryptoServiceProvider(1024);
        readonly Dictionary<string, string> _tiripKeys = new Dictionary<string, string>();
        Dictionary<string, MethodInfo> _tiripServices;

        [Call("ServerUri")]
        Reply Tirip(Call call)
        {
            XElement pkg = ParseXml(call.Body);
            XElement identity = pkg.Element("identity");
            string serviceId = (string)identity?.Element("serviceId");
            string userName = (string)identity?.Element("USERNAME");
            string token = (string)identity?.Element("TOKEN");
            string content = (string)pkg.Element("businessContent");
            try
            {
                if (serviceId == "ZXTFPGL_HQGY")
                {
                    token = Guid.NewGuid().ToString("N");
                    string gy = Convert.ToBase64String(SubjectPublicKeyInfo(_tiripRsa.ExportParameters(false)));
                    return TiripReply(serviceId, userName, token, TiripOk, "成功", Base64("<MSGROOT><GY>" + gy + "</GY></MSGROOT>"));
                }
                if (serviceId == "ZXTFPGL_JHSS")
                {
                    string ss = (string)ParseXml(Unbase64(content)).Element("SS");
                    string rnd = Encoding.Unicode.GetString(_tiripRsa.Decrypt(Convert.FromBase64String(ss), false));
                    lock (_tiripKeys) _tiripKeys[token ?? ""] = SessionKey(rnd, userName);
                    return TiripReply(serviceId, userName, token, TiripOk, "成功", Base64("<MSGROOT><SS>OK</SS></MSGROOT>"));
                }
                string key;
                lock (_tiripKeys) _tiripKeys.TryGetValue(token ?? "", out key);
                if (key == null)
                    return TiripReply(serviceId, userName, token, "10000001", "会话密钥无效，请重新获取", null);
                if (_tiripServices == null)
                    _tiripServices = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .SelectMany(m => m.GetCustomAttributes<TiripAttribute>().Select(a => new { a.ServiceId, m }))
                        .ToDictionary(x => x.ServiceId, x => x.m);
                if (!_tiripServices.TryGetValue(serviceId ?? "", out MethodInfo handler))
                    return TiripReply(serviceId, userName, token, "10000002", "未知的服务：" + serviceId, null);
                XElement request = ParseXml(AesDecrypt(content, key.ToLower()));
                string result = (string)Invoke(handler, call, request, userName);
                return TiripReply(serviceId, userName, token, TiripOk, "成功", result == null ? null : AesEncrypt(result, key.ToLower()));
            }
            catch (BusinessException bex)
            {
                return TiripReply(serviceId, userName, token, bex.Code, bex.Message, null);
            }
        }

        static Reply TiripReply(string serviceId, string userName, string token, string code, string message, string content)
        {
            XElement reply = new XElement("tiripPackage",
                new XElement("identity", new XElement("serviceId", serviceId), new XElement("USERNAME", userName), new XElement("TOKEN", token)),
                new XElement("jm", content == null ? "0" : "1"),
                new XElement("businessContent", content),
                new XElement("returnState", new XElement("returnCode", code), new XElement("returnMessage", message)));
            // The client reads replies on this channel as GBK.
            Encoding gbk = Encoding.GetEncoding("GBK");
            return new Reply { ContentType = "text/xml; charset=GBK", Body = gbk.GetBytes("<?xml version=\"1.0\" encoding=\"GBK\"?>" + reply) };
        }

        /// <summary>KeyChange.GetResString's rule: MD5 of the lower-cased rnd + user name, each byte as upper-case hex without padding, first 16 characters.</summary>
        public static string SessionKey(string rnd, string userName)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes((rnd + userName).ToLower()));
                return string.Concat(hash.Select(b => b.ToString("X"))).Substring(0, 16);
            }
        }

        static XElement ParseXml(string s) { return XDocument.Parse(s.Trim('\uFEFF')).Root; }

        static string Base64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
        static string Unbase64(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

        /// <summary>The session cipher: AES with the key's UTF-8 bytes, ECB, PKCS7, base64 text.</summary>
        public static string AesEncrypt(string text, string key)
        {
            using (ICryptoTransform t = Aes(key).CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string AesDecrypt(string text, string key)
        {
            using (ICryptoTransform t = Aes(key).CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        static SymmetricAlgorithm Aes(string key)
        {
            return new RijndaelManaged { Key = Encoding.UTF8.GetBytes(key), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
        }

        /// <summary>DER SubjectPublicKeyInfo of an RSA public key (what Java's getEncoded gives).</summary>
        static byte[] SubjectPublicKeyInfo(RSAParameters p)
        {
            byte[] rsaKey = Der(0x30, Der(0x02, Unsigned(p.Modulus)).Concat(Der(0x02, Unsigned(p.Exponent))).ToArray());
            byte[] algorithm = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            return Der(0x30, algorithm.Concat(Der(0x03, new byte[] { 0 }.Concat(rsaKey).ToArray())).ToArray());
        }

        static byte[] Unsigned(byte[] b) { return b[0] >= 0x80 ? new byte[] { 0 }.Concat(b).ToArray() : b; }

        static byte[] Der(byte tag, byte[] body)
        {
            List<byte> r = new List<byte> { tag };
            if (body.Length < 0x80) r.Add((byte)body.Length);
            else if (body.Length < 0x100) r.AddRange(new byte[] { 0x81, (byte)body.Length });
            else r.AddRange(new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length });
            r.AddRange(body);
            return r.ToArray();
        }
    }
}

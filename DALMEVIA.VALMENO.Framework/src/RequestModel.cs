namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 请求对象
    /// </summary>
    public class RequestModel
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public RequestHead head { get; set; }
        /// <summary>
        /// 请求body
        /// </summary>
        public RequestBody body { get; set; }
    }


    /// <summary>
    /// These field names become the JSON keys of the request envelope, so renaming one changes what
    /// the service receives.
    /// </summary>
    public class RequestHead
    {
        public string appName;          // 系统名称 
        public string serverAppName;    // 电子税务局系统名称（request）
        public string userName;         // 用户名（request）
        public string sessionId;        // 会话id（request）
        public string business;         // 接口编码 
        public string requestTime;      // 请求时间（request）
        public string version;          // 版本号

    }

    public class RequestBody
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 数据描述
        /// </summary>
        public RequestBodyDataDesc dataDesc { get; set; }
        /// <summary>
        /// 签名描述
        /// </summary>
        public RequestBodySignDesc signDesc { get; set; }
    }

    /// <summary>
    /// RequestData always sends "0" here and "UTF-8" as the character set.
    /// </summary>
    public class RequestBodyDataDesc
    {
        public string zipCode;      // 压缩方式
        public string encryptCode;  // 加密方式 
        public string codeType;     // 字符编码 
        public string digesData;    // 摘要数据
    }

    /// <summary>
    /// The signature fields are always sent as code "0" with empty data and key.
    /// </summary>
    public class RequestBodySignDesc
    {
        public string signCode;  // 签名方式
        public string signData;  // 签名数据
        public string signKey;   // 签名key(公钥)
    }
}

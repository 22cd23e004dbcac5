namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 返回对象
    /// </summary>
    public class ResponseModel
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public ResponseHead head { get; set; }
        /// <summary>
        /// 请求body
        /// </summary>
        public ResponseBody body { get; set; }
    }


    /// <summary>
    /// Mirrors RequestHead plus the response time and return code and message. The field names must
    /// match the JSON keys exactly.
    /// </summary>
    public class ResponseHead
    {
        public string appName;          // 系统名称 
        public string serverAppName;    // 电子税务局系统名称（request）
        public string userName;         // 用户名（request）
        public string sessionId;        // 会话id（request）
        public string business;         // 接口编码 
        public string requestTime;      // 请求时间（request）
        public string responseTime;          // 响应时间（response）
        public string returnCode;       // 返回代码（response）
        public string returnMsg;        // 返回信息（response）
        public string version;          // 版本号
    }

    public class ResponseBody
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 数据描述
        /// </summary>
        public ResponseBodyDataDesc dataDesc { get; set; }
        /// <summary>
        /// 签名描述
        /// </summary>
        public ResponseBodySignDesc signDesc { get; set; }
    }

    /// <summary>
    /// The same descriptor shape the request sends. RequestData reads only body.content and ignores
    /// these fields.
    /// </summary>
    public class ResponseBodyDataDesc
    {
        public string zipCode;      // 压缩方式
        public string encryptCode;  // 加密方式 
        public string codeType;     // 字符编码 
        public string digesData;    // 摘要数据
    }

    public class ResponseBodySignDesc
    {
        public string signCode;  // 签名方式
        public string signData;  // 签名数据
        public string signKey;   // 签名key
    }
}

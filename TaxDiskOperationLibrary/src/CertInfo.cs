using System;


namespace TaxDiskOperationLibrary
{
    /// <summary>
    /// 登录证书信息类
    /// </summary>
    public class CertInfo
    {
        /// <summary>
        /// 服务器随机数
        /// </summary>
        public String      serverRandom { get; set; }

        /// <summary>
        /// 身份介质类型
        /// </summary>
        public String      diskType { get; set; }

        /// <summary>
        /// 电子证书服务序列号
        /// </summary>
        public String serviceId { get; set; }
        
        /// <summary>
        /// 证书密码
        /// </summary>
        public String certPWD { get; set; }

        /// <summary>
        /// 身份介质ID
        /// </summary>
        public String diskId { get; set; }

        /// <summary>
        /// Handshake data fields; this class is not filled anywhere in this library.
        /// </summary>
        public  String     serverPacket { get; set; }

        /// <summary>
        /// 企业纳税人识别号
        /// </summary>
        public String nsrsbh { get; set; }
    }
}

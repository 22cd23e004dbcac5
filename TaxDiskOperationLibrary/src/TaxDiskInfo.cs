using System;


namespace TaxDiskOperationLibrary
{
    /// <summary>
    /// Identity read from the single detected tax disk; stype holds the value GetTaxDiskType
    /// returned at read time.
    /// </summary>
    public class TaxDiskInfo
    {
        /// <summary>
        /// 税盘类型{1 西门子 2 航天金税 3 文思盘}
        /// </summary>
        public int stype { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public String TaxpayerId { get; set; }

        /// <summary>
        /// 企业名称
        /// </summary>
        public String OrgName { get; set; }

        /// <summary>
        /// For disk types 1 and 2, a 14- or 12-character serial is cut to its last 12 or 10
        /// characters before it is stored here.
        /// </summary>
        public String discId { get; set; }

        /// <summary>
        /// 证书密码
        /// </summary>
        public String certificatePwd { get; set; }

    }
}

/*
 * Plain taxpayer record with string fields only; SettingModel.ToTaxPayerInfo fills it, taking
 * TaxpayerSeq and UpdateDate from its caller.
 */
namespace veltelix.Model
{
    /// <summary>
    /// 纳税人信息（veltelix.db taxpayerinfo 表）
    /// </summary>
    public class Taxpayerinfo
    {
        public string TaxpayerSeq { get; set; }
        public string TaxpayerCode { get; set; }
        public string TaxDeviceNo { get; set; }
        public string TaxpayerName { get; set; }
        public string TaxpayerAlias { get; set; }
        public string UpdateDate { get; set; }
    }
}

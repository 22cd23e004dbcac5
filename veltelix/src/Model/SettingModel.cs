/*
 * Upload settings plus two converters: one builds a Taxpayerinfo record, the other the syspara
 * entries to save.
 */
using System.Collections.Generic;

namespace veltelix.Model
{
    /// <summary>
    /// 上传设置：Interval 为自动上传间隔（分钟），IsAuto "1" 自动 / "0" 手动
    /// </summary>
    public class SettingModel
    {
        public string WebServiceUrl { get; set; }
        public int Interval { get; set; }
        public string IsAuto { get; set; }
        public string TaxpayerAlias { get; set; }
        public string TaxpayerCode { get; set; }
        public string TaxpayerName { get; set; }
        public string DeviceNo { get; set; }
        public string UpdateTime { get; set; }

        /// <summary>
        /// Copies only the taxpayer fields, mapping DeviceNo to TaxDeviceNo; seq and updateDate
        /// come from the caller, and Interval, IsAuto, WebServiceUrl and UpdateTime are not carried
        /// over.
        /// </summary>
        public Taxpayerinfo ToTaxPayerInfo(string seq, string updateDate)
        {
            return new Taxpayerinfo
            {
                TaxpayerSeq = seq,
                TaxpayerCode = TaxpayerCode,
                TaxDeviceNo = DeviceNo,
                TaxpayerName = TaxpayerName,
                TaxpayerAlias = TaxpayerAlias,
                UpdateDate = updateDate
            };
        }

        /// <summary>
        /// 保存到 syspara 的参数（key 与 SqliteHelper.UpdateSysparaWebservice 相同）
        /// </summary>
        public List<Syspara> ToSysparaList()
        {
            // Only WebServiceUrl is returned, so Interval, IsAuto and the taxpayer fields are not
            // saved through this list.
            return new List<Syspara> { new Syspara { key = "webserviceurl", value = WebServiceUrl } };
        }
    }
}

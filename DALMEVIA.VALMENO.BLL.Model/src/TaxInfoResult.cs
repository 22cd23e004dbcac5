using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Result wrapper for a tax-information list. It carries both message and ERROR, and TaxInfo is
    /// defined elsewhere.
    /// </summary>
    public class TaxInfoResult
    {
        /// <summary>
        /// 成功标识
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 数据信息
        /// </summary>
        public List<TaxInfo> List  { get; set; }
    }
}

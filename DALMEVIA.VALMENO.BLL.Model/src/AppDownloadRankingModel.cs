using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 应用排行查询信息
    /// </summary>
    public class AppDownloadRankingModel
    {
        /// <summary>
        /// STATUS
        /// true:查询成功;
        /// false:查询失败;
        /// </summary>
        public string STATUS { get; set; }

        /// <summary>
        /// 产品列表（含有下载量属性）
        /// </summary>
        public List<ProductDownloadInfo> list { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        public string MESSAGE { get; set; }

    }
}

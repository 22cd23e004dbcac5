using DALMEVIA.VALMENO.Common.Library;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// Pairs a product with its rank and download count; both ints default to zero when absent.
    /// </summary>
    public class ProductDownloadInfo:ViewModelBase
    {
        /// <summary>
        /// 产品信息
        /// </summary>
        public Product product { get; set; }

        /// <summary>
        /// 排名
        /// </summary>
        public int ranking { get; set; }

        /// <summary>
        /// 下载量
        /// </summary>
        public int downloadCount { get; set; }


    }
}

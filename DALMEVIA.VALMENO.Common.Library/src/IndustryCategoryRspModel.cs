using System.Collections.Generic;

namespace DALMEVIA.VALMENO.Common.Library
{
    /// <summary>
    /// 行业种类查询
    /// </summary>
    public class IndustryCategoryRspModel
    {
        /// <summary>
        /// 响应码
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 接口返回说明
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 行业种类列表
        /// </summary>
        public List<IndustryCategory> data { get; set; }
    }
}

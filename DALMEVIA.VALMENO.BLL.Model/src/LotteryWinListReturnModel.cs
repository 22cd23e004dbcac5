using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 返回的中奖记录列表集合用于分页数据源
    /// </summary>
    public class LotteryWinListReturnModel
    {
        /// <summary>
        //  返回成功标记
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        // 错误内容
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        // 返回的中奖记录列表集合
        /// </summary>
        public List<LotteryWinMode> data { get; set; }
    }
}

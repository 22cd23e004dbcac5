using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 幸运抽奖返回实体
    /// </summary>
    public class LotterySetAwardReturnModel
    {
        /// <summary>
        /// 成功标记
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 规则信息
        /// </summary>
        public LotteryRule LotterySet { get; set; }
        /// <summary>
        /// 获奖者列表信息
        /// </summary>
        public List<LotteryWinMode> lotteryWinList { get; set;}
        /// <summary>
        /// 奖品信息
        /// </summary>
        public List<LotteryGrade> lotteryAwardList { get; set;}
    }
}

using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 摇奖功能返回信息
    /// </summary>
    public class LotteryResultReturnModel
    {
        /// <summary>
        /// 成功标记
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 不成功异常信息
        /// </summary>
        public string ERROR { get; set; }
        /// <summary>
        /// 摇奖反馈信息
        /// </summary>
        public string awardName { get; set; }
        /// <summary>
        /// 可摇奖次数
        /// </summary>
        public int lotteryCan { get; set; }
        /// <summary>
        /// 获奖记录列表
        /// </summary>
        public List<LotteryWinMode> lotteryWinList { get; set; }
    }
}

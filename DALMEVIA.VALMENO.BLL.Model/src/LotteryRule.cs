/*
 * Lottery settings: arrow and bottom image paths, a draw count, a score value, start and end
 * dates, rule text and an integer enable flag. No logic or validation links these values.
 */
using System;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 抽奖规则信息
    /// </summary>
    public class LotteryRule
    {
        /// <summary>
        /// 抽奖箭头图片
        /// </summary>
        public string lotteryArrowPic { get; set; }
        /// <summary>
        /// 抽奖底部图片
        /// </summary>
        public string lotteryBottomPic { get; set; }
        /// <summary>
        /// 可抽次数
        /// </summary>
        public int lotteryNumber { get; set; }
        public int lotteryScore
        {
            get;
            set;
        }
        /// <summary>
        /// Both dates are DateTime.MinValue when unset, and nothing here checks that the start
        /// comes before the end.
        /// </summary>
        public DateTime lotteryStartDate
        {
            get;
            set;
        }
        public DateTime lotteryEndDate
        {
            get;
            set;
        }
        public string lotteryRule
        {
            get;
            set;
        }
        public int isEnable
        {
            get;
            set;
        }
    }
}

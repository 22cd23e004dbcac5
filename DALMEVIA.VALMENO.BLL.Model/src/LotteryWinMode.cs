/*
 * One lottery win record, plus read-only display values recomputed on each read: a user name taken
 * from mobile or mail, the win date as yyyy-MM-dd, and the prize name after a fixed label.
 */
using System;

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 中奖信息实体
    /// </summary>
    public class LotteryWinMode
    {
        
        public string winUserid { get; set; }
        public string mail { get; set; }
        public string mobile { get; set; }
        /// <summary>
        /// 获取用户名
        /// </summary>
        public string UserName
        {
            get {
                // A null or empty mobile falls back to mail, which may itself be null.
                if (string.IsNullOrEmpty(mobile))
                    return mail;
                else
                    return mobile;
            }
        }
        /// <summary>
        /// 中奖时间
        /// </summary>
        public DateTime winDate { get; set; }
        /// <summary>
        /// 获取字符串格式中奖时间
        /// </summary>
        public string strDate { 
            get {
                // The time of day is dropped.
                return this.winDate.ToString("yyyy-MM-dd");
            } 
        }
        /// <summary>
        /// 中奖名称
        /// </summary>
        public string winName { get; set; }
        /// <summary>
        /// 获取显示用中奖名称（抽奖得到： +中奖名）
        /// </summary>
        public string strName
        {
            get
            {
                // A null winName gives just the label, because string concatenation treats null as
                // empty.
                return "抽奖得到： " + this.winName;
            }
        }
    }
}

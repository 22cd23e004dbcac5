namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// 奖品等级实体
    /// </summary>
    public class LotteryGrade
    {
        //标识ID
        public string id { get; set; }
        /// <summary>
        /// 奖品名称
        /// </summary>
        public string awardName { get; set; }

        /// <summary>
        /// 幸运币数量
        /// </summary>
        public int awardScore
        {
            // Plain int with no range check, so zero or negative counts pass through.
            get;
            set;
        }
    }
}

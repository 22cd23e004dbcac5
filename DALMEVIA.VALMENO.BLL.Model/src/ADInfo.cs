namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// One banner entry. All fields, including sort and yxbz, are kept as strings, so ordering or
    /// enabled checks need parsing by the caller; sort compared as text puts "10" before "2".
    /// </summary>
    public class ADInfo
    {
        #region 轮播信息参数

        /// <summary>
        /// 模块ID
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 轮播ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 轮播名称
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public string yxbz { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public string sort { get; set; }

        /// <summary>
        /// 跳转类型
        /// </summary>
        public string JUMPTYPE { get; set; }

        /// <summary>
        /// 跳转地址
        /// </summary>
        public string JUMPADDRESS { get; set; }

        /// <summary>
        /// 广告描述
        /// </summary>
        public string NOTE { get; set; }

        /// <summary>
        /// 跳转参数
        /// </summary>
        public string JUMPPARAM { get; set; }

        /// <summary>
        /// 图片URL
        /// </summary>
        public string IMGURL { get; set; }

        #endregion
    }
}

namespace DALMEVIA.VALMENO.BLL.Model
{
    /// <summary>
    /// JSON返回结果标准模型
    /// </summary>
    public class JsonResultModel
    {
        /// <summary>
        /// 成功返回的字符串
        /// </summary>
        public string SUCCESS { get; set; }
        /// <summary>
        /// 失败返回的字符串
        /// </summary>
        public string ERROR { get; set; }
    }
}

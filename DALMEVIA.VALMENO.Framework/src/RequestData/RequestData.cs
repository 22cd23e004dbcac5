namespace DALMEVIA.VALMENO.Framework.RequestData
{
    // 常量数据
    public class ConstValues
    {
        /// <summary>
        /// Status codes for ReturnDataModelNew, which are separate from the "0000" codes of
        /// ReturnDataModel.
        /// </summary>
        public const string StatusSuccess = "200";
        public const string StatusFail = "400";
    }

    /// <summary>
    /// 返回数据类型
    /// </summary>
    public class ReturnDataModelNew
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public object data { get; set; }
    }
}

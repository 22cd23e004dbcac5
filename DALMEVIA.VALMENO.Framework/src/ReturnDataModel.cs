namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 返回数据类型
    /// </summary>
    public class ReturnDataModel
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string returnCode;
        /// <summary>
        /// 返回消息
        /// </summary>
        public string returnMsg;
        /// <summary>
        /// 内容
        /// </summary>
        public string content;
    }
}

namespace DALMEVIA.VALMENO.BLL.Update
{
    /// <summary>
    /// 升级步骤的执行结果
    /// </summary>
    public class UpdateResult
    {
        /// <summary>
        /// 结果代码
        /// </summary>
        public ResultCode ResultCode { get; set; }

        /// <summary>
        /// 失败时的异常信息
        /// </summary>
        public string ExceptMsg { get; set; }
    }
}

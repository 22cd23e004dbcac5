namespace DALMEVIA.VALMENO.BLL.Update
{
    /// <summary>
    /// E366结果代码
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// 没有执行
        /// </summary>
        None=0,
        /// <summary>
        /// 成功
        /// </summary>
        Success=1,
        /// <summary>
        /// 错误
        /// </summary>
        Error=2,
    }
}

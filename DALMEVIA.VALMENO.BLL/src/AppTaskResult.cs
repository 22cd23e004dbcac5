namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// 应用任务（安装、更新、卸载）的执行结果
    /// </summary>
    public class AppTaskResult
    {
        /// <summary>
        /// 任务结果代码
        /// </summary>
        public AppTaskResultCode ResultCode { get; set; }

        /// <summary>
        /// 失败时的异常信息
        /// </summary>
        public string ExceptMsg { get; set; }
    }
}

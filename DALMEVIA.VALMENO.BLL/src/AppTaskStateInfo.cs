namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// 应用任务的当前状态及进度，列表重建时据此恢复进度条
    /// </summary>
    public class AppTaskStateInfo
    {
        /// <summary>
        /// 任务状态
        /// </summary>
        public AppTaskState TaskState { get; set; }

        /// <summary>
        /// 进度最大值
        /// </summary>
        public long MaxValue { get; set; }

        /// <summary>
        /// 进度当前值
        /// </summary>
        public long CurValue { get; set; }
    }
}

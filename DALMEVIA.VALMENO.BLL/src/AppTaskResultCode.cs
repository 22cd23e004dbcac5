namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// E366任务结果代码
    /// </summary>
    public enum AppTaskResultCode
    {
        /// <summary>
        /// 没有执行
        /// </summary>
        None = 0,
        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 2,
        /// <summary>
        /// 服务端配置处理错误
        /// </summary>
        ServerConfigError=3,
        /// <summary>
        /// 正在操作中
        /// </summary>
        AppTasking=4,
        /// <summary>
        /// 关联研发的升级(如运维程序是由研发的主程序更新所触发的，由于可能正在安装或其它，运维的更新会被拒绝，但这是是正常。)
        /// </summary>
        RelationAppForceUpdate=5,
        /// <summary>
        /// 跳转到应用自带的安装程序，安装结果由应用回调
        /// </summary>
        跳转到应用自安装界面=6
    }
}

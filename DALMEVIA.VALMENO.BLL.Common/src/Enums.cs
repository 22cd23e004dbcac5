namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// 登陆应用软件后的结果
    /// </summary>
    public enum AppOpenFormResult
    {
        /// <summary>
        ///发生权限变化
        /// </summary>
        PowerChange,
        /// <summary>
        /// 无结束
        /// </summary>
        None
    }
}

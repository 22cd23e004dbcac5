/*
 * Declares the launcher modes as an enum with implicit values 0 to 3.
 */
namespace DALMEVIA.VALMENO.BLL.Update
{
    /// <summary>
    /// 启动器模式
    /// </summary>
    public enum StarterType
    {
        /// <summary>
        /// Value 0, so an unassigned StarterType defaults to StartApp.
        /// </summary>
        StartApp,
        MainApp,
        UpdateApp,
        DKL
    }
}

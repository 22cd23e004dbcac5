/*
 * Names the five button layouts the update form switches between.
 */
namespace DALMEVIA.VALMENO.UpdateApp
{
    /// <summary>
    /// 升级界面按钮状态（FormUpdateMain.SetButtonState）
    /// </summary>
    public enum UpdateButtonState
    {
        OnlyExit,
        ForceUpdate,
        UnForceUpdate,
        AllHide,
        ErrorSkip,
    }
}

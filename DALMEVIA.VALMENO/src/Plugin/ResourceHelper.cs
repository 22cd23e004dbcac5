/*
 * Holds a single log text, appended when loading common-question information fails.
 */
namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 桌面插件的日志文字
    /// </summary>
    public static class ResourceHelper
    {
        public const string PlugInUC_MainViewModel_InitUC_AnnouncementTitlePanelControlloadInfo = "-加载常见问题信息失败";
    }
}

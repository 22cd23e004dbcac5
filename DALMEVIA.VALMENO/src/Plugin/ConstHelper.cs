namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 桌面插件使用的常量
    /// </summary>
    public static class ConstHelper
    {
        /// <summary>
        /// 应用市场所在的插件名（主窗体 SetSelectedTab 的参数）
        /// </summary>
        public const string AppMarket_STRING = "AppCenter";

        /// <summary>
        /// 用户操作记录的模块名
        /// </summary>
        public static class ActionKind
        {
            public const string AppAction = "应用中心";
        }
    }
}

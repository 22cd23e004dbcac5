/*
 * Declares three private string fields for one registry Uninstall entry: display name, uninstall
 * command and release type, with no members that expose them.
 */
namespace DALMEVIA.VALMENO.Framework
{
    public class RegistryUninstallItemModel
    {
        public RegistryUninstallItemModel()
        {
        }
        /// <summary>
        /// 注册表uninstall项对应的安装包的软件名称
        /// </summary>
        private string displayName;

        /// <summary>
        /// 注册表uninstall项对应的安装包的卸载命令
        /// </summary>
        private string uninstallString;

        /// <summary>
        /// 注册表uninstall项对应的安装包的发行类型
        /// </summary>
        private string releaseType;
    }
}

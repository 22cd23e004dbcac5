/*
 * Contract for the host window: switch to or activate a plugin by name, open online service and
 * refresh user info.
 */
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Framework
{
    public interface IMainForm
    {
        void SwitchPlugin(string pluginName, object param = null);

        UserControl ActivePlugin(string pluginName);

        void OpenOnlineService(string appid = "");

        void RefreshUserInfo();
    }
}

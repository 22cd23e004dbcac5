/*
 * Contract each pluggable page implements so the host can show its main and right-hand forms and
 * choose between its Url and offline HTML. It also exposes whether login is needed and answers
 * CanCloseMainApp.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALMEVIA.VALMENO.Framework
{
    public interface IPlugin
    {
        object PluginUI { get; }

        string PluginName { get; set; }

        string PluginIco { get; }

        string PluginMainMenuTitle { get; set; }

        UserControl PluginMainForm { get; }

        UserControl PluginRightForm { get; }

        bool CanCloseMainApp();

        bool IsOpenUrl { get; set; }

        bool IsOfflineMode { get; set; }

        string OfflineHTML { get; set; }

        string Url { get; set; }

        void PluginMainFormShow(object param = null);

        bool IsShowMainFormRightPanel { get; }

        bool IsShowMainFormRightPanel_Contact { get; }

        bool IsShowMainFormRightPanel_Adv { get; }

        void CloseBrowser();

        bool IsNeedLogin { get; set; }
    }
}

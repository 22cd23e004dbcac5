/*
 * Hosts the app ranking view and binds it to a new AppRankingViewModel created for each instance.
 */
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.Plugin.AppStore.ViewModel;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppRankingView.xaml 的交互逻辑
    /// </summary>
    public partial class AppRankingView : UserControl
    {
        public AppRankingView()
        {
            InitializeComponent();
            DataContext = new AppRankingViewModel();
        }
    }
}

/*
 * Hosts the recently used apps list and binds it to a new RecentUseViewModel, which is created for
 * each instance of the control.
 */
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.BLL.Update;
using System.Windows.Threading;
using System.Media;
using Microsoft.Win32;
using DALMEVIA.VALMENO.Plugin.MyApp.ViewModel;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// RecentUseView.xaml 的交互逻辑
    /// </summary>
    public partial class RecentUseView : UserControl
    {
        public RecentUseView()
        {
            InitializeComponent();
            DataContext = new RecentUseViewModel();
        }
    }
}

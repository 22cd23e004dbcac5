/*
 * Window that shows a UserControl given by the caller inside sp_UserControl; the parameterless
 * constructor adds nothing to that panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// ShowDialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowDialogWindow : Window
    {
        public ShowDialogWindow()
        {
            InitializeComponent();
        }
        public ShowDialogWindow(UserControl us)
        {
            InitializeComponent();
            sp_UserControl.Children.Add(us);
        }
    }
}

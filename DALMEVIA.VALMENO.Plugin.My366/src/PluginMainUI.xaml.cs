/*
 * Holds the feedback tabs and fills each tab's content on demand. Loading the control calls
 * Refresh(0), which selects the first tab and runs the tab click handler with a null event to
 * build that tab's panel. Clicking a tab header replaces its content with a fresh panel. A
 * selection change swaps the pair of header background images.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Web;
using System.Runtime.CompilerServices;


namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// PluginMainUI.xaml 的交互逻辑
    /// </summary>
    public partial class PluginMainUI : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PluginMainUI()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TabItem_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A null event marks a call from Refresh. For real clicks, content is rebuilt only
            // when the event's Source is a TabItem, so clicks landing on elements inside a tab's
            // content leave the panel alone.
            if (e == null || (e.Source is TabItem))
            {
                TabItem item = (TabItem)sender;
                if (item == null) return;
                if (item.Header.Equals("我要反馈"))
                {
                    item.Content = new PanelChoujiang();
                }
                else if (item.Header.Equals("意见反馈"))
                {
                    // Clearing first keeps a single panel in the grid. The new PanelAdvise reloads
                    // the form when it loads.
                    gridFeedback.Children.Clear();
                    PanelAdvise panel = new PanelAdvise();
                    gridFeedback.Children.Add(panel);
                }
                else if (item.Header.Equals("反馈列表"))
                {
                    dgJianyifankuiList.Children.Clear();
                    MySuggestion panel = new MySuggestion();
                    dgJianyifankuiList.Children.Add(panel);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads tab.SelectedItem rather than the event args, so the images depend only on the
            // tab control's current selection. Any other header leaves both backgrounds unchanged.
            TabItem item = (TabItem)tab.SelectedItem;
            if (item != null)
            {
                if (item.Header.Equals("意见反馈"))
                {
                    itemJianyifankui.Background = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DALMEVIA.VALMENO;component/Assets/Images/air-heartfelt-left-e.png")));
                    itemJianyifankuiList.Background = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DALMEVIA.VALMENO;component/Assets/Images/air-heartfelt-right-n.png")));
                }
                else if (item.Header.Equals("反馈列表"))
                {
                    itemJianyifankui.Background = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DALMEVIA.VALMENO;component/Assets/Images/air-heartfelt-left-n.png")));
                    itemJianyifankuiList.Background = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DALMEVIA.VALMENO;component/Assets/Images/air-heartfelt-right-e.png")));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refresh(int index)
        {
            tab.SelectedIndex = index;
            // Passes the selected TabItem as the sender, which the handler casts. If nothing is
            // selected, the handler gets null and returns.
            TabItem_PreviewMouseLeftButtonDown(tab.SelectedItem, null);
        }
    }
}

/*
 * Shows tax news columns in a tab control, loaded when the control's Loaded event fires. Each link
 * TextBlock carries a "url,id" string in its Tag. Clicking a link opens the URL, records a click
 * for that id, then fetches the list again and reselects the tab that was open. The back button
 * hides the host grid that holds this view, shows the normal center grid and empties the host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Common.Controls;
using System.Runtime.Remoting.Messaging;
using DALMEVIA.VALMENO.Plugin;
using DALMEVIA.DAL;

namespace DALMEVIA.VALMENO.MainApp.UserControls
{
    /// <summary>
    /// TaxConsultingMoreView.xaml 的交互逻辑
    /// </summary>
    public partial class TaxConsultingMoreView : UserControl
    {
        /// <summary>
        /// _gdcenter hosts this view and _dpcenter holds the normal center content. Going back
        /// swaps which of the two is visible.
        /// </summary>
        Grid _gdcenter;
        Grid _dpcenter;
        public List<TaxColumn> TaxConsultingList;
        /// <summary>
        /// The tab to reselect after a reload. It starts at 0, the first tab.
        /// </summary>
        private int index;
        public TaxConsultingMoreView(Grid gdcenter, Grid dpcenter)
        {
            InitializeComponent();
            _gdcenter = gdcenter;
            _dpcenter = dpcenter;
        }

        private void btnback_Click(object sender, RoutedEventArgs e)
        {
            _gdcenter.Visibility = Visibility.Hidden;
            _dpcenter.Visibility = Visibility.Visible;
            // Clearing removes this view from its host grid.
            _gdcenter.Children.Clear();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {                                             
           LoadTaxConsultingList();
        }

        /// <summary>
        /// 首次加载，获取财税资讯内容
        /// </summary>
        private void LoadTaxConsultingList()
        {
            try
            {
                TaxConsultingList = TaxConsultingHandleBLL.GetTaxConsultingColumnList(true);
                if (TaxConsultingList != null)
                {
                    tabpanl.ItemsSource = TaxConsultingList;
                    // Reassigning ItemsSource resets the selection, so the saved tab index is
                    // applied again here.
                    tabpanl.SelectedIndex = index;
                }
                else
                {
                    // A null list leaves the tabs unchanged and only shows a message.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("读取财税资讯数据有误！", "提示");
                    }));
                }
            }
            catch (WebException webex)
            {
                // A WebException gets a network/server message. Any other exception gets the same
                // message as a null list.
                LogHelper.ErrorLog(this.GetType().ToString() + ".LoadTaxConsultingList方法中", webex);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("网络或服务端故障！", "提示");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".LoadTaxConsultingList方法中", ex);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("读取财税资讯数据有误！", "提示");
                }));
            }
        }

        private void linkText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tbck = (TextBlock)sender;
            // Expects Tag to be the "url,id" string bound for the link.
            HyperlinkUrl(tbck.Tag);
           
        }
        /// <summary>
        /// 打开链接
        /// </summary>
        /// <param name="obj"></param>
        private void HyperlinkUrl(object obj)
        {
            if (obj == null)
            {
                LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl方法中：绑定的链接地址参数为空值。");
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("打开链接失败！", "提示");
                }));
                return;
            }
            string temp = obj as string;
            // Splits on commas: the first part is the URL and the second the info id. For example,
            // "a,7" gives url "a" and infoId "7". Any further parts are ignored.
            var ts = temp.Split(',');
            if (!string.IsNullOrEmpty(temp))
            {
                string url = ts[0];
                string infoId = ts[1];

                // Only text that ValidationRegex accepts as a web URL is opened. Anything else is
                // logged and reported.
                if (ValidationRegex.IsWebUrl(url))
                {
                    // Saved before the reload, which would otherwise reset the tab selection.
                    index = tabpanl.SelectedIndex;
                    // Process.Start with a URL opens it in the system's default handler.
                    Process.Start(url);
                    TaxConsultingHandleBLL.InformationClickAmountById(infoId);
                    // Fetches the list again and reselects the tab saved above.
                    LoadTaxConsultingList();

                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl方法中：链接地址格式不合法，后台服务提供的链接为：" + url);
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("打开链接失败！", "提示");
                    }));
                }
            }
            else
            {
                LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl方法中：服务端传递过来的链接地址参数为空。");
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("打开链接失败！", "提示");
                }));
            }

        }
    }
}

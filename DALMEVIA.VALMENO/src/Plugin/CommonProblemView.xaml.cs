/*
 * Fills lstProblems with at most six common problems, sorted by click count. With a keyword it
 * searches. Without one it first tries to refresh the local area's problems from the server, then
 * reads the local store. Every failure is logged and reported in a message box run on the UI
 * dispatcher, and whatever list results, possibly null, is still bound. The search button and each
 * problem link replace the main window's right-hand container with a CommonProblemQueryView built
 * from the keyword and whatever _main holds at click time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Practices.Prism.PubSubEvents;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Update;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// CommonProblemView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonProblemView : UserControl
    {
        /// <summary>
        /// Handed unchanged to every CommonProblemQueryView this control opens; nothing here
        /// assigns it, so it stays null unless set from outside.
        /// </summary>
        public PluginMainUI _main;
        public CommonProblemView()
        {
            InitializeComponent();
            // The empty keyword selects the local-area path, so the list is filled as soon as the
            // control is created.
            QueryCommonProblemList("");
        }

        /// <summary>
        /// 查询常见问题列表
        /// </summary>
        public void QueryCommonProblemList(string keyWords)
        {
            List<Problem> list = null;
            try
            {

                if (!string.IsNullOrEmpty(keyWords))//如果keyword不为空，则进行查询
                {
                    list = CommonProblemHandleBLL.GetCommonProblemList(keyWords);
                }
                else//否则
                {
                    //先从服务器取本地区的常见问题存入本地（地区同 GetLocalCommonProblemInfo）；取不到时沿用本地已有的
                    try
                    {
                        MainPageBLL.AddLocalCommonProblemInfo(MainPageBLL.GetLocalAreaCode());
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh is only logged and does not stop the method, so the
                        // list already stored locally is still read.
                        LogHelper.ErrorLog(this.GetType().ToString() + ".QueryCommonProblemList()", ex);
                    }
                    list = MainPageBLL.GetLocalCommonProblemInfo();
                }

                // Null means nothing came back on either path; an empty list is not treated as
                // missing and is sorted and bound without a message.
                if (list == null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("提示：没有查询到数据！", "提示", MessageBoxButton.OK, 347, 187);
                    }));

                }
                else
                {
                    //根据点击量字段排序
                    list = list.OrderByDescending(item => item.ClickAmount).ToList();
                }
            }
            catch (System.Net.WebException ex)
            {
                // Network failures get their own message; every other exception falls to the
                // general no-data message below. In both cases list keeps whatever it held when
                // the exception was thrown.
                LogHelper.ErrorLog(this.GetType().ToString() + ResourceHelper.PlugInUC_MainViewModel_InitUC_AnnouncementTitlePanelControlloadInfo, ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("网络错误，请联系服务提供商！", "提示", MessageBoxButton.OK, 347, 187);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ResourceHelper.PlugInUC_MainViewModel_InitUC_AnnouncementTitlePanelControlloadInfo, ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("提示：没有查询到数据！", "提示", MessageBoxButton.OK, 347, 187);
                }));
            }
            if (list != null)
            {
                // Applied after sorting, so the six most-clicked entries are kept; a list of six
                // or fewer is kept whole.
                list = list.Take(6).ToList();
            }
            // 页面绑定数据
            lstProblems.ItemsSource = null;
            // ItemsSource is cleared first, so the old items are dropped before the new list, or
            // null, is bound.
            lstProblems.ItemsSource = list;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Search_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string keyWords = txtserach.Text;
            // Blank or whitespace-only text stops here with a prompt, and no query view is opened.
            if (string.IsNullOrWhiteSpace(keyWords))
            {
                MessageBoxHelper.Show("请输入关键字进行查询！", "提示", MessageBoxButton.OK, 347, 187);
            }
            else
                ShowCommonProblemQueryView(keyWords, OpenWay.menu.ToString());

        }

        /// <summary>
        /// 列表中超链接执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void link_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock link = (TextBlock)sender;
            // Each link carries its search keyword in Tag, so clicking it opens the same query
            // view a typed search would.
            string keyWords = link.Tag.ToString();
            ShowCommonProblemQueryView(keyWords, OpenWay.menu.ToString());
        }

        /// <summary>
        /// 跳转至查询详细信息页面
        /// </summary>
        /// <param name="kw"></param>
        /// <param name="openWay">打开方式，如果是点击搜索当前参数为空字符串，如果点击列表中的链接进行跳转，则参数为“lstCommon”</param>
        private void ShowCommonProblemQueryView(string kw, string openWay)
        {
            Window win = Application.Current.MainWindow;
            // Looked up by name in the application's main window; if no Grid of that name is
            // found, the click does nothing.
            Grid grdAD = win.FindName("grdRightUIContainer") as Grid;
            if (grdAD != null)
            {
                grdAD.Visibility = Visibility.Visible;
                // Clearing first leaves the new query view as the container's only child.
                grdAD.Children.Clear();
                grdAD.Children.Add(new CommonProblemQueryView(kw, openWay, _main));
            }
        }
    }
}

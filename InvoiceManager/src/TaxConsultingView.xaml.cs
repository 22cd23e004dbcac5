/*
 * Shows the column list from TaxConsultingHandleBLL and lets the user open linked items or switch
 * to a custom column panel. The constructor shows the add button only when login info exists, then
 * loads the list synchronously into tbctr and selects the first entry. Link text blocks carry a
 * 'url,id' string in Tag: a click opens the URL and reports the click for that id. Opening the
 * custom column view hides the news grid and adds a new CustomColumnView, passing this view, whose
 * two grids are exposed as public fields.
 */
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// TaxConsultingView.xaml 的交互逻辑
    /// </summary>
    public partial class TaxConsultingView : UserControl
    {
        /// <summary>
        /// Public aliases of XAML-named grids, so other code holding this view can reach them.
        /// </summary>
        public Grid _customColumnPanel;
        public Grid gdmain;
         
        /// <summary>
        /// 个性化改版V2.7.0
        /// </summary>
        public TaxConsultingView()
        {
            InitializeComponent();
            _customColumnPanel = gdCustomColumn;
            gdmain = gdTaxNews;
          
            // Checked once at construction; later changes to the login state do not update the
            // button.
            if (UserAndSoftInfo.loginReturnInfo != null)//修复：退出后自定义专栏依然存在
                this.bdAdd.Visibility = Visibility.Visible;
            else
                this.bdAdd.Visibility = Visibility.Collapsed;
            LoadTaxConsultingList();
        }
        /// <summary>
        /// 加载TaxConsulting列表信息
        /// </summary>
        /// 后台获取专栏信息
        public void LoadTaxConsultingList()
        {
            try
            {
                List<TaxColumn> taxGroups = TaxConsultingHandleBLL.GetTaxConsultingColumnList(false);

                if (taxGroups == null)
                {
                    // Message boxes go through the application dispatcher so they show on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("读取财税资讯数据有误！", "提示");
                    }));
                }
                else
                {
                    tbctr.ItemsSource = taxGroups;
                    tbctr.SelectedIndex = 0;
                }
               
            }
            catch (System.Net.WebException ex)
            {
                veltelix.Log.LogHelper.ErrorLog(this.GetType().ToString() + ".LoadTaxConsultingList方法中", ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("网络或服务端故障！", "提示");
                }));
            }
            catch (Exception ex)
            {

                veltelix.Log.LogHelper.ErrorLog(this.GetType().ToString() + ".LoadTaxConsultingList方法中", ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("读取财税资讯数据有误！", "提示");
                }));
            }

        }

        /// <summary>
        /// 链接文本鼠标左键抬起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void linkText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var tBlock = (TextBlock)(sender);
            var obj = tBlock.Tag;
            if (obj == null)
            {
                veltelix.Log.LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl方法中：绑定的链接地址参数为空值。");
                MessageBoxHelper.Show("打开链接失败！", "提示");
                return;
            }
            string strUrl = obj as string;
            string[] split = strUrl.Split(',');
            if (!string.IsNullOrEmpty(strUrl))
            {
                string url = split[0];
                string informationId = split[1];

                // Only URLs accepted by ValidationRegex.IsWebUrl reach Process.Start, and the
                // click is reported only after the launch call returns.
                if (ValidationRegex.IsWebUrl(url))
                {
                    Process.Start(url);
                    TaxConsultingHandleBLL.InformationClickAmountById(informationId);
                }
                else
                {
                    veltelix.Log.LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl方法中：链接地址格式不合法，后台服务提供的链接为：" + url);
                    MessageBoxHelper.Show("打开链接失败！", "提示");
                    return;
                }
            }
            else
            {
                veltelix.Log.LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl方法中：服务端传递过来的链接地址参数为空。");
                MessageBoxHelper.Show("打开链接失败！", "提示");
                return;
            }
        }

      
        /// <summary>
        /// 打开自定义专栏界面
        /// </summary>
        private void OpenCustomColumnCommand(object sender, MouseButtonEventArgs e)
        {
            //v3.6.0,主界面跳至自定义专栏界面，隐藏行业新闻界面
            this._customColumnPanel.Visibility = Visibility.Visible;
            this.gdmain.Visibility = Visibility.Collapsed;
            // Each click adds another CustomColumnView to the panel; existing children are not
            // removed here.
            CustomColumnView customView = new CustomColumnView(this);
            this._customColumnPanel.Children.Add(customView);
        }

        private void img_mousEnter(object sender, MouseEventArgs e)
        {
            // siteoforigin pack URIs resolve against the application's launch location, so these
            // icons are loose files rather than embedded resources.
            this.addImg.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/政策解读-tab-更多icon.png"));
        }

        private void img_mousLeave(object sender, MouseEventArgs e)
        {
            this.addImg.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/system/icon_03.png"));
        }
    }
}

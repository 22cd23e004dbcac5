/*
 * Backs a tax consulting navigation page. Loading first checks the network: when offline it shows
 * the fault panel, otherwise it fetches the column list on a background thread while a progress
 * bar is shown, and the completion callback hides the bar. A link click passes a comma-separated
 * string holding an address and an id; the address is opened and the id is reported as a click.
 * The custom column command puts a new CustomColumnView into a Grid, which must be assigned
 * through CustomColumnPanel beforehand. Load errors are logged and shown in message boxes
 * marshalled to the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Common;

namespace DALMEVIA.VALMENO.MainApp
{
    public class TaxConsultingViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced as a whole by the background load; it stays null until then and is null again
        /// when the service returns nothing.
        /// </summary>
        private List<TaxColumn> _taxConsultingList;
        private Visibility _addButtonVisible;
        /// <summary>
        /// Host grid for the custom column view, set from outside; while it is null,
        /// OpenCustomColumn does nothing.
        /// </summary>
        private Grid _customColumnPanel;
        private Visibility _progressBarVisible;
        private Visibility _netFaultPanelVisible;

        public ICommand LoadedCommand { get; set; }

        public ICommand HyperlinkUrlCommand { get; set; }

        public ICommand OpenCustomColumnCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the TaxConsultingViewModel class.
        /// </summary>
        public TaxConsultingViewModel()
        {
            // Both overlays start hidden, so the page shows neither spinner nor fault message
            // until the first load decides which one applies.
            _progressBarVisible = Visibility.Collapsed;

            _netFaultPanelVisible = Visibility.Collapsed;

            // All three commands share CanExecute, which always returns true, so they are never
            // disabled.
            LoadedCommand = new DelegateCommand(this.Loaded, this.CanExecute); //loaded加载命令，初始化页面

            HyperlinkUrlCommand = new DelegateCommand(this.HyperlinkUrl, this.CanExecute); //超链接地址

            OpenCustomColumnCommand = new DelegateCommand(this.OpenCustomColumn, this.CanExecute);//自定义栏目

            // The field defaults to Visible, the enum's zero value, so this assignment goes
            // through the setter and raises a change notification.
            AddButtonVisible = Visibility.Collapsed;

        }

       

        /// <summary>
        /// 涉税导航栏目列表对象
        /// </summary>
        public List<TaxColumn> TaxConsultingList
        {
            get
            {
                return _taxConsultingList;
            }
            set
            {
                // Reference comparison: assigning the same list instance raises no notification,
                // so changes made inside an existing list do not refresh bindings.
                if (this._taxConsultingList != value)
                {
                    this._taxConsultingList = value;

                    RaisePropertyChanged(() => TaxConsultingList);
                }
            }
        }

        /// <summary>
        /// 添加按钮可见性
        /// </summary>
        public Visibility AddButtonVisible
        {
            get
            {
                return _addButtonVisible;
            }
            set
            {
                if (this._addButtonVisible != value)
                {
                    this._addButtonVisible = value;

                    this.RaisePropertyChanged(() => AddButtonVisible);
                }
            }
        }

        /// <summary>
        /// 自定义栏目panel
        /// </summary>
        public Grid CustomColumnPanel
        {
            get
            {
                return _customColumnPanel;
            }
            // Unlike the other properties, this raises no change notification; it only records the
            // grid for OpenCustomColumn.
            set
            {
                _customColumnPanel = value;
            }
        }

        /// <summary>
        /// progressbar可见性
        /// </summary>
        public Visibility ProgressBarVisible
        {
            get
            {
                return _progressBarVisible;
            }
            set
            {
                if (this._progressBarVisible != value)
                {
                    this._progressBarVisible = value;

                    this.RaisePropertyChanged(() => ProgressBarVisible);
                }
            }
        }

        /// <summary>
        /// 网络故障页面可见性
        /// </summary>
        public Visibility NetFaultPanelVisible
        {
            get
            {
                return _netFaultPanelVisible;
            }
            set
            {
                if (this._netFaultPanelVisible != value)
                {
                    this._netFaultPanelVisible = value;

                    this.RaisePropertyChanged(() => NetFaultPanelVisible);
                }
            }
        }

        public void LoadTaxConsultingListAsync()
        {
            // When offline, nothing is fetched and the progress bar is left untouched; only the
            // fault panel is shown.
            if (NetWorkHelper.IsConnectedInternet())
            {
                NetFaultPanelVisible = Visibility.Collapsed;

                // Shown before the work starts and hidden in LoadedTaxConsultingCallback, which
                // runs after both success and failure because LoadTaxConsultingList catches its
                // exceptions.
                ProgressBarVisible = Visibility.Visible;

                Action targetDele = LoadTaxConsultingList;

                // BeginInvoke runs LoadTaxConsultingList on a thread-pool thread, so this method
                // returns at once; the callback runs when the work ends, and no state object is
                // passed.
                targetDele.BeginInvoke(LoadedTaxConsultingCallback, null);
            }
            else
            {
                NetFaultPanelVisible = Visibility.Visible;
            }
        }

        //检查网络状态
        public void RefreshNetworkStatus()
        {
            if (NetWorkHelper.IsConnectedInternet())
            {
                NetFaultPanelVisible = Visibility.Collapsed;
            }
            else
            {
                NetFaultPanelVisible = Visibility.Visible;
            }
        }

        #region 按钮click事件

        //自动加载涉税咨询访问页面
        private void Loaded(Object obj)
        {
            LoadTaxConsultingListAsync();
        }

        //加载涉税咨询列表
        private void LoadTaxConsultingList()
        {
            // Runs off the UI thread, which is why every message box here is shown through the
            // application dispatcher.
            try
            {
                TaxConsultingList = TaxConsultingHandleBLL.GetTaxConsultingColumnList();

                // A null result is reported with the same busy-server message as an unexpected
                // exception.
                if (TaxConsultingList == null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("服务器繁忙,请稍后重试!", "提示", MessageBoxButton.OK, 347, 187);
                    }));
                }
            }
            catch (System.Net.WebException ex)
            {
                #region 捕获异常

                // Network failures get their own message, and this handler must come before the
                // general one because WebException also derives from Exception.
                LogHelper.ErrorLog(this.GetType().ToString() + "方法LoadTaxConsultingList()获取网络数据报错", ex);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("连接远程服务器失败!请重试!!", "提示", MessageBoxButton.OK, 347, 187);
                }));

                #endregion
            }
            catch (Exception ex)
            {
                #region 捕获异常

                LogHelper.ErrorLog(this.GetType().ToString() + "方法LoadTaxConsultingList()获取网络数据报错", ex);

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("服务器繁忙,请稍后重试!", "提示", MessageBoxButton.OK, 347, 187);
                }));

                #endregion
            };
        }


        //自动加载涉税咨询访问页面回调函数
        private void LoadedTaxConsultingCallback(IAsyncResult ar)
        {
            #region 异步回调方法代码块

            // Runs on the worker thread once the load has finished, whatever its outcome; the
            // IAsyncResult is not used.
            ProgressBarVisible = Visibility.Collapsed;

            #endregion
        }


        //超链接跳转地址
        private void HyperlinkUrl(Object obj)
        {
            // A null parameter is logged and reported as an invalid link without touching the
            // list.
            if (obj == null)
            {
                LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl()方法obj参数为null");

                MessageBoxHelper.Show("链接地址无效", "提示", MessageBoxButton.OK, 347, 187);
            }
            else
            {

                string h = obj as string;
                // Parameters that are not strings make h null and fall into the same invalid-link
                // branch as an empty string.
                if (!string.IsNullOrEmpty(h))
                {
                    // Only the first two pieces are used: for "X,42", X is the address and 42 is
                    // the id reported as a click.
                    var s = h.Split(',');

                    var url = s[0];
                    var amountId = s[1];

                    // The click is counted only after the address passes validation and
                    // Process.Start has opened it with the system's default handler.
                    if (ValidationRegex.IsWebUrl(url))
                    {
                        Process.Start(url);

                        TaxConsultingHandleBLL.InformationClickAmountById(amountId);
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl()方法obj参数包含无效链接地址:" + url);

                        MessageBoxHelper.Show("链接地址无效", "提示", MessageBoxButton.OK, 347, 187);
                    }
                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + ".HyperlinkUrl()方法obj参数包含无效链接地址");

                    MessageBoxHelper.Show("链接地址无效", "提示", MessageBoxButton.OK, 347, 187);
                }
            }
        }


        //自定义栏目加载
        private void OpenCustomColumn(Object obj)
        {
            // Each call adds another CustomColumnView, built with this view model, to the grid;
            // earlier children are not removed.
            if (_customColumnPanel != null)
            {
                _customColumnPanel.Visibility = Visibility.Visible;

                CustomColumnView customColumnView = new CustomColumnView(this);

                _customColumnPanel.Children.Add(customColumnView);
            }
        }

        #endregion

        #region 按钮状态

        /// <summary>
        /// 按钮状态控制
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CanExecute(object param)
        {
            // No command condition is checked, so every command stays executable.
            return true;
        }

        #endregion
    }
}

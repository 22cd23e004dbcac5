/*
 * Backs an app-store ranking view with two bindable top-three lists, one by downloads and one by
 * recommendation, plus install and summary commands. The constructor only wires the commands, so
 * the lists stay null until an owner calls RefreshRankingList. That method fetches each ranking
 * from AppRankingBLL, numbers every entry by its position and keeps the first three. The install
 * command checks the bound Product and passes its id to the IAppCenter service found through
 * ServiceManager. RefreshSetupState reads the same two backing fields to flag an installed
 * product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework;


namespace DALMEVIA.VALMENO.Plugin.AppStore.ViewModel
{
    public class AppRankingViewModel : ViewModelBase
    {
        public ICommand SetupCommand { get; set; }
        public ICommand ShowSummaryCommand { get; set; }

        private List<ProductRecommendInfo> _productRecommendList;
        private List<ProductDownloadInfo> _productDownloadList;

        public AppRankingViewModel()
        {
            // Both commands share CanExecute, which always returns true, so bound buttons are
            // never disabled.
            SetupCommand = new DelegateCommand(Setup, CanExecute);
            ShowSummaryCommand = new DelegateCommand(ShowSummary, CanExecute);
        }
        /// <summary>
        ///  推荐排行
        /// </summary>
        public List<ProductRecommendInfo> ProductRecommendList
        {
            get { return _productRecommendList; }
            set
            {
                // Reference comparison only: the filter methods build a new list each time, so
                // every successful refresh raises a change notification even when the contents are
                // the same.
                if (_productRecommendList != value)
                {
                    _productRecommendList = value;
                    RaisePropertyChanged(() => ProductRecommendList);
                }
            }
        }
        /// <summary>
        /// 下载排行
        /// </summary>
        public List<ProductDownloadInfo> ProductDownloadList
        {
            get { return _productDownloadList; }
            set
            {
                if (_productDownloadList != value)
                {
                    _productDownloadList = value;
                    RaisePropertyChanged(() => ProductDownloadList);
                }
            }
        }

        /// <summary>
        /// 刷新排行榜
        /// </summary>
        public void RefreshRankingList()
        {
            try
            {
                AppDownloadRankingModel appDownloadRankingModel =
                    AppRankingBLL.GetAppDownloadRankingInfo();
                // A null model leaves the previous download list in place and only logs, while a
                // model with a null list clears the binding.
                if (appDownloadRankingModel != null)
                {
                    if (appDownloadRankingModel.list != null)
                    {
                        ProductDownloadList = FilterDownloadRankingList(appDownloadRankingModel.list);
                    }
                    else
                    {
                        ProductDownloadList = null;
                    }
                }
                else
                {
                    LogHelper.WriteLog(GetType() + ".RefreshRankingList方法中，获取下载排名数据失败，数据为null");
                }

                // The recommendation fetch runs only after the download step finishes; an
                // exception in the download step skips it, since one catch covers both.
                AppRecommendRankingModel appRecommendRankingModel = AppRankingBLL.GetAppRecommendRankingInfo();
                if (appRecommendRankingModel != null)
                {
                    if (appRecommendRankingModel.list != null)
                    {
                        ProductRecommendList = FilterRecommendRankingList(appRecommendRankingModel.list);
                    }
                    else
                    {
                        ProductRecommendList = null;
                    }
                }
                else
                {
                    LogHelper.WriteLog(GetType() + ".RefreshRankingList方法中，获取推荐排名数据失败，数据为null");
                }
            }
            catch (Exception ex)
            {
                // Any failure from either fetch or from the filter methods ends up here, logged
                // and shown as a message box, so the caller never sees an exception.
                LogHelper.ErrorLog(GetType() + ".RefreshRankingList", ex);
                MessageBoxHelper.Show("排名数据有误！", "提示", MessageBoxButton.OK, 347, 187);
            }
        }

        /// <summary>
        /// 过滤下载排名结果集
        /// </summary>
        /// <param name="list"></param>
        private List<ProductDownloadInfo> FilterDownloadRankingList(List<ProductDownloadInfo> list)
        {
            // Ranks start at 1 and follow the order the service returned, for example five entries
            // get 1 to 5 and the result holds the ones ranked 1, 2 and 3.
            int ranking = 0;//排名
            List<ProductDownloadInfo> resultlist = null;
            // Every entry in the input list is numbered, not just the three kept, and the caller's
            // objects are changed in place; a list shorter than three is returned whole. A null
            // entry throws, and that exception reaches RefreshRankingList's catch.
            try
            {
                //排行
                list.ForEach(item => item.ranking = ++ranking);
                //获取前3
                resultlist = list.Take(3).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            return resultlist;
        }
        /// <summary>
        /// 过滤推荐排名结果集
        /// </summary>
        /// <param name="list"></param>
        private List<ProductRecommendInfo> FilterRecommendRankingList(List<ProductRecommendInfo> list)
        {
            // Same numbering and top-three cut as FilterDownloadRankingList, applied to
            // recommendation entries.
            int ranking = 0;//排名
            List<ProductRecommendInfo> resultlist = null;
            try
            {
                //排行
                list.ForEach(item => item.ranking = ++ranking);
                //获取前3
                resultlist = list.Take(3).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            return resultlist;
        }

        /// <summary>
        /// 安装
        /// </summary>
        private void Setup(object obj)
        {
            Product item = obj as Product;
            // Anything that is not a Product, including a null command parameter, stops here with
            // a logged message and a failure box for the user.
            if (item == null || obj == null)
            {
                LogHelper.WriteLog("当前正在安装产品的实体信息未空！");
                MessageBoxHelper.Show("安装失败！", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            string productId = item.productId;
            // A null or empty id stops the install before the app-center service is looked up.
            if (string.IsNullOrEmpty(productId))
            {
                LogHelper.WriteLog("当前正在安装产品的ID为空，请与系统管理员联系！");
                MessageBoxHelper.Show("安装失败！", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            SetupApp(item);
        }
        private void SetupApp(Product product)
        {
            // If no IAppCenter service is registered, or the registered object does not implement
            // it, the install request is dropped without a log or message.
            object obj = ServiceManager.Instance.GetService(typeof(IAppCenter));
            if (obj != null)
            {
                IAppCenter appCenterPlugin = obj as IAppCenter;
                if (appCenterPlugin != null)
                {
                    // The store list is scrolled to the product first, then the install is started
                    // for the same id.
                    appCenterPlugin.ScrollAppStoreListItemIntoView(product.productId);
                    appCenterPlugin.SetupAppFromStore(product.productId);
                }
            }
        }

        /// <summary>
        /// Marks as installed every product in either backing list whose id equals productId,
        /// skipping null entries and null products. Only the Product objects change, so no
        /// list-level change notification is raised.
        /// </summary>
        private void RefreshSetupState(string productId)
        {
            if (_productRecommendList != null)
            {
                _productRecommendList.ForEach((item) =>
                {
                    if (item != null && item.product != null)
                    {
                        if (productId == item.product.productId)
                        {
                            item.product.IsSetuped = true;
                        }
                    }
                });
            }
            if (_productDownloadList != null)
            {
                _productDownloadList.ForEach((item) =>
                {
                    if (item != null && item.product != null)
                    {
                        if (productId == item.product.productId)
                        {
                            item.product.IsSetuped = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 显示产品摘要信息
        /// </summary>
        private void ShowSummary(object obj)
        {
        }

        private bool CanExecute(object param)
        {
            return true;
        }
    }
}

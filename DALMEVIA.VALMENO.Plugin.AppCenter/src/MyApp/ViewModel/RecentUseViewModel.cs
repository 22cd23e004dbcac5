/*
 * Holds the user's recently used apps for binding: RefreshRecentUseList replaces the list with
 * whatever AppRecentUseBLL.GetLocalRecentUseList returns, and the summary command is always
 * enabled because CanExecute returns true.
 */
using System.Collections.Generic;
using DALMEVIA.VALMENO.Common.Library;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;


namespace DALMEVIA.VALMENO.Plugin.MyApp.ViewModel
{
    public class RecentUseViewModel : ViewModelBase
    {
        /// <summary>
        /// 最近使用的列表
        /// </summary>
        private List<LocalUserActionModel> _localRecentUseList;

        public ICommand ShowSummaryCommand { get; set; }

        public RecentUseViewModel()
        {
            ShowSummaryCommand = new DelegateCommand(ShowSummary, CanExecute);
        }
        /// <summary>
        /// 最近使用的列表
        /// </summary>
        public List<LocalUserActionModel> LocalRecentUseList
        {
            get { return _localRecentUseList; }
            set
            {
                // Notification fires only when a different list reference is assigned, so a
                // refresh that returns the same instance does not update the view.
                if (_localRecentUseList != value)
                {
                    _localRecentUseList = value;
                    RaisePropertyChanged(() => LocalRecentUseList);
                }
            }
        }

        /// <summary>
        /// 刷新最近使用列表
        /// </summary>
        public void RefreshRecentUseList()
        {
            // There is no exception handling here, so a failure in the BLL call reaches the
            // caller.
            LocalRecentUseList = AppRecentUseBLL.GetLocalRecentUseList();
        }

        /// <summary>
        /// 查看摘要
        /// </summary>
        /// <param name="obj"></param>
        private void ShowSummary(object obj)
        {
        }

        private bool CanExecute(object param)
        {
            return true;
        }
    }
}

/*
 * Backs a screen that searches common problems and shows one problem's details, in one of two
 * modes chosen at construction. In "list" mode the incoming text is the search keywords, and a
 * list query runs. In any other mode the text is a problem id, and its detail opens directly. The
 * list query runs on a thread-pool thread started through a delegate's BeginInvoke. Its callback
 * shows the list panel and queues keyword highlighting on the list box's dispatcher. The four
 * Visibility properties act as panels where only one shows at a time, and CloseAllPanel hides them
 * all before any one is shown.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin
{
    public class CommonProblemQueryViewModel : ViewModelBase
    {
        /// <summary>
        /// WinForms browser that receives the detail's rich HTML through DocumentText, since the
        /// detail content is not bound through a WPF property.
        /// </summary>
        private System.Windows.Forms.WebBrowser _wb = null;
        private string _keyWords = string.Empty;
        private string _redKeyWords = string.Empty;
        /// <summary>
        /// Either "list" or another value. It decides whether Loaded queries the list or opens
        /// _problemId, and whether Goback returns to the list or exits. Search resets it to "list".
        /// </summary>
        private string _openWay = "list";
        /// <summary>
        /// Set only when the view model is constructed in a mode other than "list".
        /// </summary>
        private string _problemId = string.Empty;
        private int _count = 0;
        /// <summary>
        /// Stays null until a list query finishes. After that it is never null, because a failed
        /// query stores an empty list instead.
        /// </summary>
        private System.Collections.Generic.List<Problem> _commonProblemList = null;
        /// <summary>
        /// Not initialised, so it starts at Visibility's default value, Visible, until
        /// CloseAllPanel runs.
        /// </summary>
        private System.Windows.Visibility _problemDetailPanelVisible;
        /// <summary>
        /// Also starts Visible by default, like the detail panel field above.
        /// </summary>
        private System.Windows.Visibility _problemListPanelVisible;
        private System.Windows.Visibility _progressBarVisible = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _netFaultPanelVisible = System.Windows.Visibility.Collapsed;
        private string _problemTitle = string.Empty;
        private string _problemContent = string.Empty;
        private int _clickAmount;
        private string _operators;
        private DateTime _createDate;
        /// <summary>
        /// List box whose item templates contain TextBlocks named "tbProblemTitle", which
        /// MarkRedTitleKeyWords rewrites.
        /// </summary>
        private System.Windows.Controls.ListBox _lbProblemList;

        public System.Windows.Input.ICommand SearchCommand { get; set; }
        public System.Windows.Input.ICommand LoadedCommand { get; set; }        
        public System.Windows.Input.ICommand ShowContentCommand { get; set; }
        public System.Windows.Input.ICommand GobackCommand { get; set; }
        public System.Windows.Input.ICommand ShowServiceCommand { get; set; }
        public System.Windows.Input.ICommand ExitCommand { get; set; }

        /// <summary>
        /// keyWords is read according to openWay. ("tax", wb, lb, "list") searches for "tax", while
        /// ("42", wb, lb, "detail") opens problem "42". Every command shares CanExecute, which
        /// returns true, so no command is ever disabled.
        /// </summary>
        public CommonProblemQueryViewModel(string keyWords, System.Windows.Forms.WebBrowser wb, System.Windows.Controls.ListBox lbProblemList, string openWay)
        {
            _wb = wb;
            _lbProblemList = lbProblemList;
            _openWay = openWay;
            if (openWay == "list")
            {
                KeyWords = keyWords;
            }
            else
            {
                _problemId = keyWords;            
            }
            LoadedCommand = new DelegateCommand(Loaded, CanExecute);           
            SearchCommand = new DelegateCommand(Search, CanExecute);           
            ShowContentCommand = new DelegateCommand(ShowContent, CanExecute);
            ExitCommand = new DelegateCommand(Exit, CanExecute);
            GobackCommand = new DelegateCommand(Goback, CanExecute);
            ShowServiceCommand = new DelegateCommand(ShowService, CanExecute);
        }

        #region 属性

        /// <summary>
        /// Like every property below, the setter raises change notification only when the new value
        /// differs from the stored one.
        /// </summary>
        public string KeyWords
        {
            get { return _keyWords; }
            set
            {
                if (_keyWords != value)
                {
                    _keyWords = value;
                    RaisePropertyChanged(() => KeyWords);
                }
            }
        }

        public string RedKeyWords
        {
            get { return _redKeyWords; }
            set
            {
                if (_redKeyWords != value)
                {
                    _redKeyWords = value;
                    RaisePropertyChanged(() => RedKeyWords);
                }
            }
        }

        public int Count
        {
            get { return _count; }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    RaisePropertyChanged(() => Count);
                }
            }
        }

        /// <summary>
        /// The comparison is by reference, so changing an item inside the same list, such as a
        /// click count bump, raises no notification for this property.
        /// </summary>
        public System.Collections.Generic.List<Problem> CommonProblemList
        {
            get { return _commonProblemList; }
            set
            {
                if (_commonProblemList != value)
                {
                    _commonProblemList = value;
                    RaisePropertyChanged(() => CommonProblemList);
                }
            }
        }

        public System.Windows.Visibility ProblemDetailPanelVisible
        {
            get { return _problemDetailPanelVisible; }
            set
            {
                if (_problemDetailPanelVisible != value)
                {
                    _problemDetailPanelVisible = value;
                    RaisePropertyChanged(() => ProblemDetailPanelVisible);
                }
            }
        }

        public System.Windows.Visibility ProblemListPanelVisible
        {
            get { return _problemListPanelVisible; }
            set
            {
                if (_problemListPanelVisible != value)
                {
                    _problemListPanelVisible = value;
                    RaisePropertyChanged(() => ProblemListPanelVisible);
                }
            }
        }

        public System.Windows.Visibility ProgressBarVisible
        {
            get { return _progressBarVisible; }
            set
            {
                if (_progressBarVisible != value)
                {
                    _progressBarVisible = value;
                    RaisePropertyChanged(() => ProgressBarVisible);
                }
            }
        }

        public System.Windows.Visibility NetFaultPanelVisible
        {
            get { return _netFaultPanelVisible; }
            set
            {
                if (_netFaultPanelVisible != value)
                {
                    _netFaultPanelVisible = value;
                    RaisePropertyChanged(() => NetFaultPanelVisible);
                }
            }
        }

        /// <summary>
        /// 问题标题
        /// </summary>
        public string ProblemTitle
        {
            get { return _problemTitle; }
            set
            {
                if (_problemTitle != value)
                {
                    _problemTitle = value;
                    RaisePropertyChanged(() => ProblemTitle);
                }
            }
        }

        /// <summary>
        /// 问题内容
        /// </summary>
        public string ProblemContent
        {
            get { return _problemContent; }
            set 
            {
                if (_problemContent != value)
                {
                    _problemContent = value;
                    RaisePropertyChanged(() => ProblemContent);
                }
            }
        }

        /// <summary>
        /// 点击数
        /// </summary>
        public int ClickAmount
        {
            get { return _clickAmount; }
            set
            {
                if (_clickAmount != value)
                {
                    _clickAmount = value;
                    RaisePropertyChanged(() => ClickAmount);
                }
            }
        }

        /// <summary>
        /// 最后修改人
        /// </summary>
        public string Operators
        {
            get { return _operators; }
            set
            {
                if (_operators != value)
                {
                    _operators = value;
                    RaisePropertyChanged(() => Operators);
                }
            }
        }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            { 
                if (_createDate != value)
                {
                    _createDate = value;
                    RaisePropertyChanged(() => CreateDate); 
                }
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 页面加载
        /// </summary>
        private void Loaded(object obj)
        {
            // Runs when the view's LoadedCommand fires. In detail mode no list is ever queried, so
            // CommonProblemList stays null for that screen.
            if (_openWay.Equals("list"))
            {
                QueryCommonProblemListAsync();
            }
            else
            {
                ShowContent(_problemId);
            }
        }


        /// <summary>
        /// 异步查询常见问题列表
        /// </summary>
        private void QueryCommonProblemListAsync()
        {
            // Hides every panel first, so the progress bar or the network-fault panel is the only
            // thing visible while this runs.
            CloseAllPanel();

            if (NetWorkHelper.IsConnectedInternet())
            {
                ProgressBarVisible = System.Windows.Visibility.Visible; //显示加载等待条

                Action action = QueryCommonProblemList;
                // QueryCommonProblemList runs on a thread-pool thread, and
                // LoadedCommonProblemListCallback runs on that worker once it ends. The query
                // catches its own exceptions, so the callback still runs after a failed query.
                action.BeginInvoke(new AsyncCallback(LoadedCommonProblemListCallback), null);
            }
            else
            {
                // Without a connection, no query is started and only the fault panel shows.
                NetFaultPanelVisible = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 查询常见问题列表
        /// </summary>
        private void QueryCommonProblemList()
        {
            // Runs off the UI thread, so each message box is marshalled through Dispatcher.Invoke,
            // which blocks this worker until the box is dismissed.
            System.Collections.Generic.List<Problem> problemList = null;
            try
            {
                problemList = CommonProblemHandleBLL.GetCommonProblemList(KeyWords);

                if (problemList == null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Show("加载常见问题异常。", "询问", MessageBoxButton.OK, 347, 187);
                    }));
                }
                else
                {
                    // Orders the problems by click count, most clicked first. For example, counts
                    // 3, 10 and 7 become 10, 7 and 3.
                    problemList = problemList.OrderByDescending(item => item.clickAmount).ToList();
                }
            }
            catch (System.Net.WebException wex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + " -- QueryCommonProblemList：", wex);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("加载常见问题详情异常。", "询问", MessageBoxButton.OK, 347, 187);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + " -- QueryCommonProblemList：", ex);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("加载常见问题异常。", "询问", MessageBoxButton.OK, 347, 187);
                }));
            }
            // Whether the business layer returned null or threw, the screen gets an empty list, so
            // Count shows 0 instead of failing.
            if (problemList == null)
            {
                problemList = new System.Collections.Generic.List<Problem>();
            }
            // These properties are assigned on the worker thread, before the callback makes the
            // list panel visible.
            CommonProblemList = problemList;
            Count = problemList.Count();
            // Records the keywords this list was actually searched with.
            RedKeyWords = KeyWords;

            // Holds the worker for one second, which delays the callback and keeps the progress
            // bar up at least that long.
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// 加载常见问题列表回调
        /// </summary>
        private void LoadedCommonProblemListCallback(IAsyncResult ar)
        {
            // Runs on the worker thread. The highlighting touches TextBlocks directly, so it is
            // queued on the list box's own dispatcher instead of being run here.
            CloseAllPanel(); //关闭所有面板 
            ProblemListPanelVisible = System.Windows.Visibility.Visible; //显示常见问题面板
            _lbProblemList.Dispatcher.BeginInvoke(new Action(() =>
            {
                MarkRedTitleKeyWords(); //标识搜索关键字为红色
            }));            
        }        

        /// <summary>
        /// 搜索
        /// </summary>
        private void Search(object obj)
        {
            // Empty or whitespace-only input is rejected before any network check or query.
            if (string.IsNullOrWhiteSpace(KeyWords))
            {
                MessageBoxHelper.Show("搜索关键字不能为空。","询问", MessageBoxButton.OK, 347, 187);
            }
            else
            {
                // Switching to list mode means Goback returns to the new list, even if the screen
                // was first opened on a single problem.
                _openWay = "list";
                QueryCommonProblemListAsync();
            }
        }

        /// <summary>
        /// 显示常见问题详情
        /// </summary>
        private void ShowContent(object obj)
        {
            // obj is expected to be a problem id string. A non-string value becomes null through
            // "as" and is rejected the same way as an empty id.
            if (obj == null)
            {
                LogHelper.WriteLog(this.GetType() + " -- ShowContent： 参数为null");
                MessageBoxHelper.Show("抱歉。当前问题无法查看。", "询问", MessageBoxButton.OK, 347, 187); 
            }
            else
            {
                string id = obj as string;
                if (string.IsNullOrEmpty(id))
                {
                    LogHelper.WriteLog(this.GetType() + " -- ShowContent：No选择的问题无效- id is null or empty.");
                    MessageBoxHelper.Show("抱歉。当前问题无法查看。", "询问", MessageBoxButton.OK, 347, 187);
                }
                else
                {                   
                    // The detail panel is shown before the fetch. If the fetch fails, it keeps
                    // whatever title and content were shown last.
                    CloseAllPanel();
                    ProblemDetailPanelVisible = System.Windows.Visibility.Visible;

                    ShowProblemDetail(id); //加载问题详情
                }
            }
        }

        /// <summary>
        /// 显示常见问题详情
        /// </summary>
        private void ShowProblemDetail(string id)
        {
            try
            {
                // Synchronous, so when called from a command it blocks the UI thread until the
                // detail arrives.
                ProblemDetail problem = CommonProblemHandleBLL.GetCommonProblemDetail(id);
                if (problem == null)
                {
                    MessageBoxHelper.Show("无法加载问题详情。", "询问", MessageBoxButton.OK, 347, 187);
                }
                else
                {
                    // The local click count is bumped only when a detail was actually returned.
                    RefreshSelectedProblemClickAmount(id); //重新刷新已选择问题点击数

                    ProblemTitle = problem.title;
                    ClickAmount = problem.clickAmount;
                    // Setting DocumentText makes the browser render the given HTML string.
                    _wb.DocumentText = problem.content;//绑定富文本内容
                    Operators = problem.operators;
                    CreateDate = problem.createDate;

                    _wb.ScrollBarsEnabled = true;
                }
            }
            catch (System.Net.WebException wex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + " -- ShowProblemDetail", wex);
                MessageBoxHelper.Show("加载常见问题详情异常。", "询问", MessageBoxButton.OK, 347, 187);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + " -- ShowProblemDetail", ex);
                MessageBoxHelper.Show("无法加载问题详情。", "询问", MessageBoxButton.OK, 347, 187);
            }
        }

        /// <summary>
        /// 重新刷新已选择问题点击数
        /// </summary>
        private void RefreshSelectedProblemClickAmount(string id)
        {
            // Changes only the in-memory copy, for example a clickAmount of 4 becomes 5. The list
            // is not re-sorted.
            if (CommonProblemList != null)
            {
                // Matches by exact id string. In detail mode the list is null, so only a log line
                // is written.
                Problem problem = CommonProblemList.FirstOrDefault(p => p.id == id);
                if (problem != null)
                {
                    problem.clickAmount = problem.clickAmount + 1; //每点击一次，点击数滞加1
                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + " -- RefreshSelectedProblemClickAmount--问题列表没有找到指定的问题。id = " + id + "。");
                }
            }
            else
            {
                LogHelper.WriteLog(this.GetType() + " -- RefreshSelectedProblemClickAmount--问题列表为null");
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void Exit(object obj)
        {
            // Closes this screen by finding the main window's Grid named "frameMain", then
            // collapsing it and removing its children. If no such Grid exists, nothing happens.
            System.Windows.Window mainForm = System.Windows.Application.Current.MainWindow;
            System.Windows.Controls.Grid frameCommunication = mainForm.FindName("frameMain") as System.Windows.Controls.Grid;
            if (frameCommunication != null)
            {
                frameCommunication.Visibility = System.Windows.Visibility.Collapsed;
                frameCommunication.Children.Clear();
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        private void Goback(object obj)
        {
            if (_openWay == "list")
            {
                // In list mode the existing list is shown again without a new query, so local
                // click count changes are kept.
                CloseAllPanel();
                ProblemListPanelVisible = System.Windows.Visibility.Visible;
            }
            else
            {
                // Detail mode has no list to return to, so going back closes the screen.
                Exit(null); //关闭页面  
            }
        }

        /// <summary>
        /// 显示在线客服
        /// </summary>
        private void ShowService(object obj)
        {
            try
            {
                // Resolves the main form through the service locator. A missing service, a service
                // of the wrong type, or an exception all lead to the same message.
                object service = ServiceManager.Instance.GetService(typeof(IMainForm));
                if (service != null)
                {
                    IMainForm mainForm = service as IMainForm;
                    if (mainForm != null)
                    {
                        mainForm.OpenOnlineService("");
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + " -- ShowService：主窗体服务接口引用为Null");
                        MessageBoxHelper.Show("抱歉。在线客服暂不可用。", "询问", MessageBoxButton.OK, 347, 187); 
                    }
                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + " -- ShowService：主窗体服务为Null");
                    MessageBoxHelper.Show("抱歉。在线客服暂不可用。", "询问", MessageBoxButton.OK, 347, 187); 
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + " -- ShowService：显示在线客服异常", ex);
                MessageBoxHelper.Show("抱歉。在线客服暂不可用。", "询问", MessageBoxButton.OK, 347, 187); 
            } 
        }

        /// <summary>
        /// 关闭所有面板
        /// </summary>
        private void CloseAllPanel()
        {
            // Hides all four panels so the caller can then show exactly one.
            ProblemDetailPanelVisible = System.Windows.Visibility.Collapsed;
            ProblemListPanelVisible = System.Windows.Visibility.Collapsed;
            ProgressBarVisible = System.Windows.Visibility.Collapsed;
            NetFaultPanelVisible = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 关键标识标题关键字为红色
        /// </summary>
        private void MarkRedTitleKeyWords()
        {
            // Must run on the UI thread because it edits TextBlock inlines. It does nothing when
            // there is no list box or no keywords.
            if (_lbProblemList == null) return;
            if (string.IsNullOrEmpty(KeyWords)) return;

            try
            {
                #region
                //根据搜索关键字，拼接正则表达式
                string[] keys = KeyWords.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Keywords are split on spaces, with empty entries removed. "tax  fee" yields the
                // keys "tax" and "fee".
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (string key in keys)
                {
                    //(?<=[^a-z])apple(?=[^a-z])
                    //表达式说明：在任何（或没有）其它字符之前或之后都匹配，决不匹配到任何东西。 
                    //(?<=[^a-z]) 和(?=[^a-z])
                    //表达式，(?<=前部正则表达式) 用来匹配在这个位置之前的字符符合 前部正则表达式，
                    //(?=后部正则表达式) 用来判断这个位置之后的字符是否符合后部正则表达式。
                    //在这一部分，前面的是这样的表达式：“(?<=[^a-z])”，而刚才后面的是：“(?=[^a-z])”，
                    //分别用来表示“apple”前后是必须不符合给的范围（中括号构成一对的符号也有着字母表示区间的特性）。 
                    //其实这两个表达式就是在搜索到这些字符串的时候，去看看这个字符串的前后是不是为[^a-z]
                    //就是判断这个字符串前后是不是为字符a到字符z，如果是就符合才返回，如果不是则不匹配
                    sb.AppendFormat(@"(?<=[^a-z])({0})(?=[^a-z])|", Regex.Escape(key));
                }
                // Each key is escaped and wrapped in one capturing group, with a lookbehind and a
                // lookahead that each need a character outside a-z. The alternatives are joined by
                // "|" and the trailing "|" is trimmed. "tax" gives (?<=[^a-z])(tax)(?=[^a-z]).
                // Because each lookaround needs a real character, a key at the very start or end
                // of a title is not matched.
                Regex regex = new Regex(sb.ToString().TrimEnd('|'), RegexOptions.IgnoreCase);
                #endregion
                #region 标识标题关键字为红色
                // Collects every TextBlock named "tbProblemTitle" among the list box's visual
                // descendants, which only covers items that have been generated.
                System.Collections.Generic.List<System.Windows.Controls.TextBlock> childObjList = VisualTreeFindObject.GetChildObjects<System.Windows.Controls.TextBlock>(_lbProblemList, "tbProblemTitle");
                foreach (System.Windows.Controls.TextBlock item in childObjList)
                {
                    // Regex.Split keeps captured text in its result. With key "tax", the title
                    // "how tax works" splits into "how ", "tax" and " works".
                    string[] values = regex.Split(item.Text);
                    // The title's content is rebuilt from the split pieces, replacing what was
                    // shown before.
                    item.Inlines.Clear();
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Pieces at odd indexes are the captured keyword matches, so only those
                        // are drawn in red. Even-indexed pieces are added as plain text.
                        if (i % 2 == 1)
                        {
                            var run = new System.Windows.Documents.Run(values[i]);
                            run.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                            item.Inlines.Add(run);
                        }
                        else
                        {
                            item.Inlines.Add(values[i]);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are only logged, which can leave some titles highlighted and others
                // untouched.
                LogHelper.ErrorLog(this.GetType().ToString() + " -- MarkRedTitleKeyWords", ex);
            }
        }

        /// <summary>
        /// 命令是否可运行
        /// </summary>
        private bool CanExecute(object param)
        {
            // Shared by every command, so each one can always execute.
            return true;
        }        

        #endregion
    }
}

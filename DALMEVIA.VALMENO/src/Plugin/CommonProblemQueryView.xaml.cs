/*
 * Shows common problems either as a keyword-searched list or as one problem's detail page, picked
 * by the openWay string given to the constructor. A list query goes through
 * CommonProblemHandleBLL.GetCommonProblemList. The results are sorted by ClickAmount, cached in
 * CommonProblemList and bound to lb_ProblemList, while an info object with the keyword and the
 * result count becomes the DataContext. Opening a problem loads its detail, bumps the cached
 * item's click count, and puts the detail into the DataContext and its HTML into the web browser.
 * Load failures are logged and shown in a message box, and then close the view by clearing the
 * main window's MainContent grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using System.Windows.Threading;
namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// CommonProblemQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonProblemQueryView : UserControl
    {
        /// <summary>
        /// Holds the openWay string; GobackCommand compares it with the names of OpenWay.menu and
        /// OpenWay.button to choose between returning to the list and closing the view.
        /// </summary>
        string _openWay = string.Empty;

        /// <summary>
        /// 列表显示信息
        /// </summary>
        info _info = new info();

        PluginMainUI _main;

        /// <summary>
        /// 常见问题列表
        /// </summary>
        List<Problem> CommonProblemList = null;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="keyWords"></param>
        /// <param name="openWay"></param>
        /// <param name="main"></param>
        public CommonProblemQueryView(string keyWords, string openWay, PluginMainUI main)
        {
            InitializeComponent();

            _openWay = openWay;
            _main = main;
            // openWay must not be null, since Equals is called on it; a value matching neither
            // enum name leaves the grids at their XAML defaults and loads nothing.
            if (openWay.Equals(OpenWay.menu.ToString()))
            {
                gdlist.Visibility = Visibility.Visible;
                gdxq.Visibility = Visibility.Collapsed;

                // In menu mode keyWords is search text, while in button mode (below) the same
                // parameter is passed on as a problem id.
                QueryCommonProblemList(keyWords);
            }
            else if (openWay.Equals(OpenWay.button.ToString()))
            {
                gdlist.Visibility = Visibility.Collapsed;
                gdxq.Visibility = Visibility.Visible;

                ShowProblemDetail(keyWords);
            }
        }


        /// <summary>
        /// 显示常见问题
        /// </summary>
        /// <param name="id">常见问题id</param>
        private void ShowProblemDetail(string id)
        {
            try
            {
                //加载常见问题
                ProblemDetail ProblemDetail = CommonProblemHandleBLL.GetCommonProblemDetail(id);
                // A null detail counts as missing content: the detail grid is hidden, the fault
                // panel is shown, a message appears and the view closes.
                if (ProblemDetail == null)
                {
                    gdxq.Visibility = System.Windows.Visibility.Collapsed;
                    gdnetFaultPanel.Visibility = System.Windows.Visibility.Visible;
                    MessageBoxHelper.Show("无内容信息,请与服务端联系!", "提示", MessageBoxButton.OK, 347, 187);
                    // ExitCommand clears the host grid, so this control is no longer displayed
                    // once the method returns.
                    this.ExitCommand(null, null);
                    return;
                }
                gdxq.Visibility = System.Windows.Visibility.Visible;
                gdnetFaultPanel.Visibility = System.Windows.Visibility.Collapsed;

                //刷新选中的常见问题点击量
                RefreshSelectedProblemClickAmount(id);

                // Replaces the list's info DataContext with the detail; GobackCommand puts _info
                // back when returning to the list.
                this.DataContext = ProblemDetail;


                // The problem content is handed to the browser as an HTML string.
                c_webBrowser.DocumentText = ProblemDetail.content;
                c_webBrowser.ScrollBarsEnabled = true;


            }
            catch (System.Net.WebException ex)
            {
                // Only network errors switch to the fault panel; other exceptions below keep the
                // current grid visibility before the message and exit.
                gdxq.Visibility = System.Windows.Visibility.Collapsed;
                gdnetFaultPanel.Visibility = System.Windows.Visibility.Visible;
                LogHelper.ErrorLog(this.GetType().ToString() + ",读取常见问题信息", ex);
                MessageBoxHelper.Show("网络异常,请联网之后重试!", "提示", MessageBoxButton.OK, 347, 187);
                this.ExitCommand(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ",读取常见问题信息", ex);
                MessageBoxHelper.Show("无内容信息,请与服务端联系!", "提示", MessageBoxButton.OK, 347, 187);
                this.ExitCommand(null, null);
            }
        }


        /// <summary>
        /// 刷新选中的常见问题点击量
        /// </summary>
        private void RefreshSelectedProblemClickAmount(string id)
        {
            // The cache is filled only by a list query, so in button mode it is null and only a
            // log line is written.
            if (CommonProblemList != null)
            {
                var firstProblem = CommonProblemList.FirstOrDefault(p => p.ID == id);
                if (firstProblem != null)
                {
                    // The count is raised only in the local cache and the list is not re-sorted;
                    // an item showing 4 clicks now holds 5 but keeps its position.
                    firstProblem.ClickAmount += 1;

                    lb_ProblemList.ItemsSource = CommonProblemList;
                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + ",当前常见问题队列中找不到主键id=" + id + "的记录!");
                }
            }
            else
            {
                LogHelper.WriteLog(this.GetType() + ",当前常见问题队列为空!");
            }
        }

        /// <summary>
        /// 根据关键词查询常见问题列表
        /// </summary>
        /// <param name="keyWords">关键词</param>
        private void QueryCommonProblemList(string keyWords)
        {
            List<Problem> ProblemList = null;
            try
            {
                ProblemList = CommonProblemHandleBLL.GetCommonProblemList(keyWords);
                if (ProblemList == null)
                {
                    // The message and exit are marshalled through the application dispatcher so
                    // the message box and grid changes run on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBoxHelper.Show("无内容信息,请与服务端联系!", "提示", MessageBoxButton.OK, 347, 187);
                            this.ExitCommand(null, null);
                        }));
                    return;
                }

                //按照ClickAmount降序排序,并转换为List<T>
                ProblemList = ProblemList.OrderByDescending(item => item.ClickAmount).ToList();
            }
            catch (System.Net.WebException ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ",读取常见问题列表", ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("网络异常,请联网之后重试!", "提示", MessageBoxButton.OK, 347, 187);
                    this.ExitCommand(null, null);
                }));
                return;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ",读取常见问题列表", ex);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.Show("无内容信息,请与服务端联系!", "提示", MessageBoxButton.OK, 347, 187);
                    this.ExitCommand(null, null);
                }));
                return;
            }
            // Reached only on success; the sorted list is both the ItemsSource and the cache used
            // by RefreshSelectedProblemClickAmount. For counts 3, 10, 7 the order becomes 10, 7,
            // 3.
            lb_ProblemList.ItemsSource = ProblemList;
            CommonProblemList = ProblemList;

            // A fresh info is kept in _info so GobackCommand can restore the keyword and count
            // after the detail view has replaced the DataContext.
            _info = new info();
            _info.RedKeyWords = keyWords;
            _info.Count = ProblemList.Count;

            this.DataContext = _info;
        }


        #region Event
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bdserach_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string keyWords = txtserach.Text;
            // Empty or whitespace-only input is rejected before any query, so no list is loaded or
            // cleared.
            if (string.IsNullOrWhiteSpace(keyWords))
            {
                MessageBoxHelper.Show("查询条件不能为空!", "提示", MessageBoxButton.OK, 347, 187);
                return;
            }
            // Forces the list view visible even if a detail page was open.
            gdlist.Visibility = Visibility.Visible;
            gdxq.Visibility = Visibility.Collapsed;

            QueryCommonProblemList(keyWords);
        }

        /// <summary>
        /// 将搜索关键词标红
        /// </summary>
        private void MarkRedTitleKeyWords(string KeyWords)
        {
            if (string.IsNullOrEmpty(KeyWords))
            {
                return;
            }
            try
            {
                // Each space-separated word is escaped and wrapped in its own group, then the
                // groups are joined as alternatives; "net error" gives the case-insensitive
                // pattern "(net)|(error)".
                string[] keyword = KeyWords.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder stringKeyword = new StringBuilder();
                foreach (string str in keyword)
                {
                    stringKeyword.AppendFormat("({0})|", Regex.Escape(str));
                }
                Regex re = new Regex(stringKeyword.ToString().TrimEnd('|'), RegexOptions.IgnoreCase);
                // Collects the TextBlocks named TitleTextBlock inside the list's visual tree,
                // which are the only ones recoloured.
                List<TextBlock> tbList = DALMEVIA.VALMENO.Framework.VisualTreeFindObject.GetChildObjects<TextBlock>(lb_ProblemList, "TitleTextBlock");

                foreach (TextBlock tb in tbList)
                {
                    // Because the pattern has capturing groups, Split keeps the matched text;
                    // "Network error" with "(net)" splits into "", "Net", "work error".
                    string[] v = re.Split(tb.Text);
                    // Existing text is dropped and rebuilt piece by piece, so the displayed title
                    // is the concatenation of the split pieces.
                    tb.Inlines.Clear();
                    foreach (string str in v)
                    {
                        // Each piece is tested again; pieces matching a keyword become red Runs
                        // and the rest are added as plain text.
                        if (re.Match(str).Success)
                        {
                            Run run = new Run(str);
                            run.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                            tb.Inlines.Add(run);
                        }
                        else
                        {
                            tb.Inlines.Add(str);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ",MarkRedTitleKeyWords方法处理失败！", ex);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitCommand(object sender, RoutedEventArgs e)
        {
            // Closing works by collapsing and emptying the main window's grid named MainContent,
            // which removes this control; if that grid is not found nothing happens.
            Window win = Application.Current.MainWindow;
            Grid grid = win.FindName("MainContent") as Grid;
            if (grid != null)
            {
                grid.Visibility = Visibility.Collapsed;
                grid.Children.Clear();
            }
        }

        /// <summary>
        /// 后退
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GobackCommand(object sender, RoutedEventArgs e)
        {

            // Menu mode has a list to return to and restores the info DataContext; button mode has
            // no list, so it closes the view the same way ExitCommand does.
            if (_openWay.Equals(OpenWay.menu.ToString()))
            {
                gdlist.Visibility = Visibility.Visible;
                gdxq.Visibility = Visibility.Collapsed;

                this.DataContext = _info;
            }
            else if (_openWay.Equals(OpenWay.button.ToString()))
            {
                Window win = Application.Current.MainWindow;
                Grid grid = win.FindName("MainContent") as Grid;
                if (grid != null)
                {
                    grid.Visibility = Visibility.Collapsed;
                    grid.Children.Clear();
                }
            }
        }

        private void ShowServiceCommand(object sender, RoutedEventArgs e)
        {
            try
            {
                // The main form is looked up through ServiceManager; a missing service and an
                // object that is not an IMainForm both produce the same log line and message.
                object tempObj = ServiceManager.Instance.GetService(typeof(IMainForm));
                if (tempObj != null)
                {
                    var mainForm = tempObj as IMainForm;
                    if (mainForm != null)
                    {
                        // Opens the online service with an empty string argument.
                        mainForm.OpenOnlineService("");
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + "，没有获取到主父页面的接口！");
                        MessageBoxHelper.Show("此功能关闭，请重新进入！", "提示", MessageBoxButton.OK, 347, 187);
                    }
                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + "，没有获取到主父页面的接口！");
                    MessageBoxHelper.Show("此功能关闭，请重新进入！", "提示", MessageBoxButton.OK, 347, 187);
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ",ShowServiceCommand", ex);
                MessageBoxHelper.Show("此功能关闭，请重新进入！", "提示", MessageBoxButton.OK, 347, 187);
            }
        }
        #endregion

        private void ProblemTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Assumes the sender is the title TextBlock whose Tag holds the problem id; a null Tag
            // throws here, and this handler has no catch.
            TextBlock tb = (TextBlock)sender;
            string id = tb.Tag.ToString();
            gdlist.Visibility = Visibility.Collapsed;

            gdxq.Visibility = Visibility.Visible;

            ShowProblemDetail(id);
        }

    }
    /// <summary>
    /// DataContext for the list view, holding the search keyword and the number of problems found,
    /// both set by QueryCommonProblemList.
    /// </summary>
    public class info
    {
        private string redKeyWords;

        /// <summary>
        /// 查询关键词
        /// </summary>
        public string RedKeyWords
        {
            get { return redKeyWords; }
            set { redKeyWords = value; }
        }

        /// <summary>
        /// 数量
        /// </summary>
        private int count;

        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
    }
    
}

/*
 * Shows one notice, a pageable list of notices, or a common-problem answer in a window owned by
 * the main window, rendering the HTML body in a hosted WinForms browser. Each constructor stores a
 * single source (an entity, a notice ID, a problem ID or a list), and Window_Loaded renders it;
 * the list path instead pages with LoadPage and records every shown entry as read. The main window
 * is driven by reflection: SetMaskWindow on load, ResetWindow on close and GetUnReadCount after a
 * read is recorded. Closing is cancelled and the window only hidden, so one instance can be
 * refilled through LoadShowNotice or LoadListNotice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Forms;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.BLL.Controls
{
    /// <summary>
    /// ShowNotice.xaml 的交互逻辑
    /// </summary>
    public partial class ShowNotice : Window
    {
        /// <summary>
        /// The notice currently displayed. In list mode LoadPage rebuilds it from the list entry,
        /// so its ID is the one sent when marking it read.
        /// </summary>
        private NoticeEntity _model;
        /// <summary>
        /// Filled in Window_Loaded from the service when the window was built with a notice ID.
        /// </summary>
        private NoticeModel _noticeModel;
        private string _problemID;
        private string _noticeID;
        /// <summary>
        /// Zero-based position in _noticeEntityList. The previous and next handlers keep it within
        /// 0..Count-1, and LoadListNotice resets it to 0.
        /// </summary>
        int index = 0;
        private List<NoticeModel> _noticeEntityList;

        /// <summary>
        /// PageCount equals the list length, and CurPage is index + 1; together they choose which
        /// navigation buttons LoadPage shows.
        /// </summary>
        int PageCount;
        int CurPage;


        /// <summary>
        /// Set to true by every closing path, including the cancelled close in OnClosing, so
        /// callers can tell the user dismissed the window even though it was only hidden.
        /// </summary>
        public bool isClose = false;

        public ShowNotice()
        {
            InitializeComponent();
            //动态指定当前显示窗体
            this.Owner = System.Windows.Application.Current.MainWindow;

        }

        /// <summary>
        /// Stores the entity so that Window_Loaded fills in the body. It hides the navigation row
        /// and spans the browser across both rows.
        /// </summary>
        public ShowNotice(NoticeEntity model, string title)
        {
            InitializeComponent();
            _model = model;
            lbltype.Text = title;
            lblaetitle.Text = title;
            this.Title = title;
            lbltitle.Text = model.TITLE;
            lbldate.Text = model.UPDATE_DATE;
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.gdup.Visibility = Visibility.Hidden;
            Grid.SetRowSpan(this.BdBrowser, 2);
        }

        /// <summary>
        /// Refills a reused instance directly instead of relying on Window_Loaded. A null model
        /// leaves the previous labels and body in place; a non-null model needs non-null CONTENT,
        /// because its Length is read.
        /// </summary>
        public void LoadShowNotice(NoticeEntity model, string title)
        {
            _model = model;
            this.Title = title;
            if (_model != null)
            {

                lbltitle.Text = _model.TITLE;
                lbldate.Text = _model.UPDATE_DATE;
                // A body of 250 or more characters turns scroll bars on. For example, 300
                // characters enables them and 100 leaves them off. The same threshold is used at
                // every place that sets DocumentText.
                if (_model.CONTENT.Length >= 250)
                {
                    c_webBrowser.ScrollBarsEnabled = true;
                }
                else
                {
                    c_webBrowser.ScrollBarsEnabled = false;
                }

                c_webBrowser.DocumentText = _model.CONTENT;
            }

            this.gdup.Visibility = Visibility.Hidden;
            Grid.SetRowSpan(this.BdBrowser, 2);
        }

        /// <summary>
        /// Switches the window to list mode. A null or empty list sets no page count and renders
        /// nothing, but the close icon is still hidden, so the footer close button shown by
        /// LoadPage becomes the way out.
        /// </summary>
        public void LoadListNotice(List<NoticeModel> noticeEntityList)
        {
            _noticeEntityList = noticeEntityList;
            index = 0;
            lblaepage.Visibility = Visibility.Visible;
            if (_noticeEntityList != null && _noticeEntityList.Count > 0)
            {
                PageCount = _noticeEntityList.Count;
                LoadPage(index);
                this.gdup.Visibility = Visibility.Visible;
                Grid.SetRowSpan(this.BdBrowser, 1);
                // Detaches dragging while the navigation row is in use. Removing a handler that is
                // not attached does nothing.
                this.MouseDown -= new MouseButtonEventHandler(Window_MouseDown);
            }
            this.imgClose.Visibility = Visibility.Hidden;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Same as LoadListNotice, but relies on the field initializer for index 0 and also sets
        /// the owner.
        /// </summary>
        public ShowNotice(List<NoticeModel> noticeEntityList)
        {
            InitializeComponent();
            _noticeEntityList = noticeEntityList;
            lblaepage.Visibility = Visibility.Visible;
            if (_noticeEntityList != null && _noticeEntityList.Count > 0)
            {
                PageCount = _noticeEntityList.Count;
                LoadPage(index);
                this.gdup.Visibility = Visibility.Visible;
                Grid.SetRowSpan(this.BdBrowser, 1);
                this.MouseDown -= new MouseButtonEventHandler(Window_MouseDown);
            }
            this.imgClose.Visibility = Visibility.Hidden;
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.ShowInTaskbar = false;

        }

        /// <summary>
        /// Only the ID is kept here; the notice is fetched from the service in Window_Loaded.
        /// </summary>
        public ShowNotice(string noticeID, string title)
        {
            InitializeComponent();
            _noticeID = noticeID;
            lbltype.Text = title;
            this.Title = title;
            lblaetitle.Text = title;
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.gdup.Visibility = Visibility.Hidden;

            Grid.SetRowSpan(this.BdBrowser, 2);
        }

        /// <summary>
        /// The form title goes to the header, and the notice type to the type label; the detail
        /// itself is fetched in Window_Loaded.
        /// </summary>
        public ShowNotice(string problemID, string formTitle, string noticeType)
        {
            InitializeComponent();
            _problemID = problemID;
            lblaetitle.Text = formTitle;
            lbltype.Text = noticeType;
            this.gdup.Visibility = Visibility.Hidden;
            Grid.SetRowSpan(this.BdBrowser, 2);
            this.Owner = System.Windows.Application.Current.MainWindow;

        }
        /// <summary>
        /// Masks the main window first. GetMethod returns null if the main window's type has no
        /// public SetMaskWindow, and the Invoke then throws.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Window _Window = System.Windows.Application.Current.MainWindow;
            System.Reflection.MethodInfo _MethodInfo = _Window.GetType().GetMethod("SetMaskWindow");
            _MethodInfo.Invoke(_Window, null);

            // In list mode the constructor's LoadPage has already rendered the first entry.
            if (_noticeEntityList != null)
            {
                return;
            }

            if (_model != null)
            {

                lbltitle.Text = _model.TITLE;
                lbldate.Text = _model.UPDATE_DATE;
                if (_model.CONTENT.Length >= 250)
                {
                    c_webBrowser.ScrollBarsEnabled = true;
                }
                else
                {
                    c_webBrowser.ScrollBarsEnabled = false;
                }

                c_webBrowser.DocumentText = _model.CONTENT;
            }
            // The taxpayer ID is sent as the user ID only when login info exists; otherwise an
            // empty string is passed. The returned model and its CONTENT are read without a null
            // check.
            if (!String.IsNullOrEmpty(_noticeID))
            {
                NoticeControlBll c_NoticeBll = new NoticeControlBll();
                string userID=string.Empty;
                if (UserAndSoftInfo.loginReturnInfo!=null)
                {
                    userID = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                }
                _noticeModel = c_NoticeBll.getNoticeByNoticeID(_noticeID,userID);
                lbltitle.Text = _noticeModel.TITLE;
                lbldate.Text = _noticeModel.UPDATE_DATE;
                if (_noticeModel.CONTENT.Length >= 250)
                {
                    c_webBrowser.ScrollBarsEnabled = true;
                }
                else
                {
                    c_webBrowser.ScrollBarsEnabled = false;
                }
                c_webBrowser.DocumentText = _noticeModel.CONTENT;
            }

            // Each constructor sets one source, so at most one of these three branches does work
            // for a given window.
            if (!String.IsNullOrEmpty(_problemID))
            {
                ShowProblemDetail(_problemID);
            }
        }

        /// <summary>
        /// A null result or any exception shows a message and leaves the labels unchanged. A
        /// WebException is logged and gets its own message text before the general catch.
        /// </summary>
        private void ShowProblemDetail(string id)
        {
            try
            {
                ProblemDetail problem = CommonProblemHandleBLL.GetCommonProblemDetail(id);
                if (problem == null)
                {
                    MessageBoxHelper.Show("查询常见问题详情失败!", "温馨提示", MessageBoxButton.OK, 347, 187);
                    return;
                }
                lbltitle.Text = problem.title;
                // createDate is shown through its default ToString, unlike notices, whose
                // UPDATE_DATE is already a string.
                lbldate.Text = problem.createDate.ToString();
                if (problem.content.Length >= 250)
                {
                    c_webBrowser.ScrollBarsEnabled = true;
                }
                else
                {
                    c_webBrowser.ScrollBarsEnabled = false;
                }
                c_webBrowser.DocumentText = problem.content;
            }
            catch (System.Net.WebException webEx)
            {
                DALMEVIA.VALMENO.Framework.LogHelper.ErrorLog(this.GetType().ToString() + "-查询通知公告详情失败", webEx);
                MessageBoxHelper.Show("获取该通知异常", "温馨提示", MessageBoxButton.OK, 347, 187);
            }
            catch (Exception ex)
            {
                DALMEVIA.VALMENO.Framework.LogHelper.ErrorLog(this.GetType().ToString() + "-查询通知公告详情失败", ex);
                MessageBoxHelper.Show("查询常见问题详情失败!", "温馨提示", MessageBoxButton.OK, 347, 187);
            }

        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void x_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Restores the main window before closing. The close goes through OnClosing, so the window
        /// is hidden, not disposed.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Window _Window = System.Windows.Application.Current.MainWindow;
            System.Reflection.MethodInfo _MethodInfo = _Window.GetType().GetMethod("ResetWindow");
            _MethodInfo.Invoke(_Window, null);
            this.Close();

        }

        /// <summary>
        /// Window_Closed is reached only if a close is not cancelled; it restores the main window
        /// as the close buttons do.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            System.Windows.Window _Window = System.Windows.Application.Current.MainWindow;
            System.Reflection.MethodInfo _MethodInfo = _Window.GetType().GetMethod("ResetWindow");
            _MethodInfo.Invoke(_Window, null);
            this.Close();
        }

        /// <summary>
        /// The layout depends on the position. With one entry only close is shown; on the first of
        /// several, only next; on the last, previous and close; in between, previous and next. For
        /// example, with 3 entries and index 1, CurPage is 2, so the middle branch runs and the
        /// label reads entry 2 of 3. The entry is read through the field index, not the parameter;
        /// every caller here passes index.
        /// </summary>
        private void LoadPage(int pageIndex)
        {
            CurPage = pageIndex + 1;
            if (PageCount == 1)
            {
                this.bdclose.Visibility = Visibility.Visible;
                this.bdclose.Margin = new Thickness(0, 8, 227, 7);
                this.bdPrevious.Visibility = Visibility.Hidden;
                this.bdnext.Visibility = Visibility.Hidden;
                this.bdnext.Margin = new Thickness(0, 8, 169, 7);
            }
            else if (CurPage == 1)
            {
                this.bdclose.Visibility = Visibility.Hidden;
                this.bdPrevious.Visibility = Visibility.Hidden;
                this.bdnext.Visibility = Visibility.Visible;
                this.bdnext.Margin = new Thickness(0, 8, 227, 7);
            }
            else if (CurPage == PageCount)
            {
                this.bdclose.Visibility = Visibility.Visible;
                this.bdclose.Margin = new Thickness(0, 8, 169, 7);
                this.bdPrevious.Visibility = Visibility.Visible;
                this.bdnext.Visibility = Visibility.Hidden;
                this.bdnext.Margin = new Thickness(0, 8, 169, 7);
            }
            else
            {
                this.bdclose.Visibility = Visibility.Hidden;
                this.bdPrevious.Visibility = Visibility.Visible;
                this.bdnext.Visibility = Visibility.Visible;
                this.bdnext.Margin = new Thickness(0, 8, 169, 7);
            }
            lblaepage.Text = "第" + CurPage + "条/共" + PageCount + "条";
            _model = new NoticeEntity()
            {
                CONTENT = _noticeEntityList[index].CONTENT,
                CREATE_PERSON = _noticeEntityList[index].CREATE_PERSON,
                ID = _noticeEntityList[index].ID,
                TITLE = _noticeEntityList[index].TITLE,
                UPDATE_DATE = _noticeEntityList[index].UPDATE_DATE
            };

            // INFOTYPE values 0, 1 and 2 set the type and titles. Any other value leaves those of
            // the previously shown entry.
            if (_noticeEntityList[index].INFOTYPE == 0)
            {
                lbltype.Text = "税务机关公告";
                this.Title = "税务机关公告";
                lblaetitle.Text = "税务机关公告";
            }
            else if (_noticeEntityList[index].INFOTYPE == 1)
            {
                lbltype.Text = "税务机关通知";
                this.Title = "税务机关通知";
                lblaetitle.Text = "税务机关通知";
            }
            else if (_noticeEntityList[index].INFOTYPE == 2)
            {
                lbltype.Text = "公共留言问答";
                this.Title = "公共留言问答";
                lblaetitle.Text = "公共留言问答";
            }
            lbltitle.Text = _model.TITLE;
            lbldate.Text = _model.UPDATE_DATE;
            if (_model.CONTENT.Length >= 250)
            {
                c_webBrowser.ScrollBarsEnabled = true;
            }
            else
            {
                c_webBrowser.ScrollBarsEnabled = false;
            }

            c_webBrowser.DocumentText = _model.CONTENT;
            //设置通知已读
            NoticeControlBll noticeControlBll = new NoticeControlBll();
            string ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
            string faileInfo = "";
            string UserName = string.Empty;
            // The user ID defaults to the user name and is replaced by the login's USER_ID when
            // login info exists; the other fields stay empty without it.
            string userID = UserAndSoftInfo.userName;
            string userType = string.Empty;
            string orgId = string.Empty;
            string userCode = string.Empty;
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                UserName = UserAndSoftInfo.loginReturnInfo.USER_NAME;
                userID = UserAndSoftInfo.loginReturnInfo.USER_ID;
                userType = UserAndSoftInfo.userType;
                orgId = UserAndSoftInfo.orgID;
                userCode = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
            }
            // The read is recorded on every page view, including entries visited again. Only on
            // success is the local flag set and the main window asked to refresh its unread count
            // through reflection.
            Boolean boolState = noticeControlBll.SetReadNew(UserName, _model.ID, userID, userType, orgId, ip, userCode, out faileInfo);
            if (boolState == true)
            {
                noticeControlBll.ReadFlag(_model.ID);
                Window _Window = System.Windows.Application.Current.MainWindow;
                System.Reflection.MethodInfo _MethodInfo = _Window.GetType().GetMethod("GetUnReadCount");
                _MethodInfo.Invoke(_Window, null);
            }
        }

        /// <summary>
        /// Restores the next label's text and shows the navigation row again after moving back. At
        /// index 0 the index stays 0 and the first entry is reloaded.
        /// </summary>
        private void lblPrevious_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lblNext.Text = "下一记录 >>";
            if (index > 0)
            {
                index--;
            }
            else
            {
                index = 0;
            }
            LoadPage(index);
            this.gdup.Visibility = Visibility.Visible;
            Grid.SetRowSpan(this.BdBrowser, 1);
        }

        private void lblNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // At the last entry the index stays at Count - 1, and that entry is reloaded and
            // marked read again.
            if (index < _noticeEntityList.Count - 1)
            {
                index++;
            }
            else
            {
                index = _noticeEntityList.Count - 1;
            }

            LoadPage(index);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isClose = true;
        }
        /// <summary>
        /// Cancelling the close and hiding the window keeps the instance alive. Every Close call in
        /// this class therefore only hides the window.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            isClose = true;
            this.Hide();
            e.Cancel = true;
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblclose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The main window is reset before the close, which OnClosing turns into a hide.
            System.Windows.Window _Window = System.Windows.Application.Current.MainWindow;
            System.Reflection.MethodInfo _MethodInfo = _Window.GetType().GetMethod("ResetWindow");
            _MethodInfo.Invoke(_Window, null);

            isClose = true;
            this.Close();

        }

    }
}

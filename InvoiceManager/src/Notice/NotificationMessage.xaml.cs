using System.Windows.Controls;
using System;
using System.Linq;
using System.Collections.Generic;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.DAL;
using DALMEVIA.VALMENO.BLL.Model;
using TaxDiskOperationLibrary;
using DALMEVIA.VALMENO.Framework;
using System.Data;

using System.Windows;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Controls;

namespace DALMEVIA.VALMENO.MainApp.Notice
{
    /// <summary>
    /// NotificationMessage.xaml 的交互逻辑
    /// </summary>
    public partial class NotificationMessage : Window
    {
        #region 变量
        public bool isClose = false;
        public int index = 0;
        List<NoticeModel> listResultData;
        NoticeModel infoModel = new NoticeModel();
        ShowNotice sn = null;
        #endregion

        #region 事件

        public NotificationMessage()
        {
            InitializeComponent();
            // Leaves a 10 px margin. WorkArea Width and Height are used as the right and bottom
            // edges, which matches only when the work area starts at 0,0.
            Left = SystemParameters.WorkArea.Width - this.Width - 10;
            Top = SystemParameters.WorkArea.Height - this.Height - 10;
        }

        public void LoadForm(List<NoticeModel> listResult)
        {
            listResultData = listResult;
            if (listResult != null && listResult.Count > 0)
            {
                // A single notice hides the navigation row gd2 and lets gd1 span both rows.
                if (listResult.Count == 1)
                {
                    gd2.Visibility = System.Windows.Visibility.Hidden;
                    Grid.SetRowSpan(gd1, 2);
                }
                else
                {
                    gd2.Visibility = System.Windows.Visibility.Visible;
                    Grid.SetRowSpan(gd1, 1);
                }
                // index must be inside listResult; the callers keep it in range before calling.
                infoModel = listResult[index];
                lblTitle.Text = listResult[index].TITLE;
                // Titles longer than 16 characters show the first 15 plus "..." and keep the full
                // title in the tooltip.
                if (listResult[index].TITLE.Length > 16)
                {
                    lblTitle.Text = listResult[index].TITLE.Substring(0, 15) + "...";
                    lblTitle.ToolTip = listResult[index].TITLE;
                }
                // Only <p> and </p> tags are stripped; other markup stays in the text. Results
                // over 80 characters are cut to 80 plus "...".
                lblSummary.Text = listResult[index].SUMMARY.Trim().Replace("<p>", "").Replace("</p>", "").Replace("<p>", "").Replace("</p>", "");
                if (lblSummary.Text.Length > 80)
                {
                    lblSummary.Text = listResult[index].SUMMARY.Trim().Replace("<p>", "").Replace("</p>", "").Replace("<p>", "").Replace("</p>", "").Substring(0, 80) + "...";
                }
            }
            else
            {
                // A null or empty list closes the window.
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadForm(GetUnreadNotice());
        }

        /// <summary>
        /// 读取下一条通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            index++;
            // At the last notice the increment is undone, so Next does nothing.
            if (index > listResultData.Count - 1)
            {
                index--;
            }
            else
            {
                LoadForm(listResultData);
            }
        }

        /// <summary>
        /// 查看前一条通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblPrevious_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            index--;
            if (index < 0)
            {
                index = 0;
            }
            else
            {
                LoadForm(listResultData);
            }
        }
        /// <summary>
        /// 关闭消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // On close the notices are marked as shown for the logged-in user. isClose tells the
            // owner that this window is gone.
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                NoticeControlBll bll = new NoticeControlBll();
                bll.SetIsShow(UserAndSoftInfo.loginReturnInfo.USER_ID);
            }
            isClose = true;
        }

        private void lblSummary_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (infoModel != null)
            {
                NoticeControlBll bll = new NoticeControlBll();
                string ip = DALMEVIA.VALMENO.Framework.NetWorkHelper.GetAddressIP();
                string error = "";

                string user_name = string.Empty;
                // Without a login, the user id is sent as "0" and the other fields are empty.
                string user_id = 0.ToString();
                string user_type = string.Empty;
                string org_id = string.Empty;
                string nsrsbh = string.Empty;
                if (UserAndSoftInfo.loginReturnInfo != null)
                {
                    user_name = UserAndSoftInfo.loginReturnInfo.USER_NAME;
                    user_id = UserAndSoftInfo.loginReturnInfo.USER_ID;
                    user_type = UserAndSoftInfo.userType;
                    org_id = UserAndSoftInfo.orgID;
                    nsrsbh = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                }
                bll.ReadFlag(infoModel.ID);
                var model = new NoticeEntity { ID = infoModel.ID, ISREAD = "1", CONTENT = infoModel.CONTENT, CREATE_PERSON = infoModel.CREATE_PERSON, TITLE = infoModel.TITLE, UPDATE_DATE = infoModel.UPDATE_DATE };
                string title = "系統公告";
                if (infoModel.INFOTYPE == 0)//系统公告
                {
                    title = "系統公告";
                }
                else if (infoModel.INFOTYPE == 1)//政策法规
                {
                    title = "政策法規";
                }
                else if (infoModel.INFOTYPE == 2)//普通公告
                {
                    title = "一般公告";
                }

                // An open ShowNotice window is reused. A new one is made only if none exists or
                // the last one has closed.
                if (sn == null)
                {
                    sn = new ShowNotice(model, title);
                    sn.Topmost = true;
                    sn.Show();
                }
                else
                {
                    if (sn.isClose)
                    {
                        sn = new ShowNotice(model, title);
                        sn.Topmost = true;
                        sn.Show();
                    }
                    else
                    {
                        sn.LoadShowNotice(model, title);
                    }
                }
                bool res = bll.SetReadNew(user_name, infoModel.ID, user_id, user_type, org_id, ip, nsrsbh, out error);
                if (res)
                {
                    MainWindow window = (MainWindow)Application.Current.MainWindow;
                    window.RefushMsg();
                    List<NoticeModel> list = GetUnreadNotice();
                    if (list != null && list.Count > 0)
                    {
                        // The read notice leaves the unread list, which gets one item shorter.
                        // Stepping back keeps index in range when it pointed at the last item.
                        if (index != 0)
                            index--;
                        LoadForm(list);
                    }
                    else
                    {
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// 获取最新的未读消息（可能会变动）
        /// </summary>
        /// <returns></returns>
        private List<NoticeModel> GetUnreadNotice()
        {
            /*经办人进入主界面加载页面*/
            string user_id = 0.ToString();
            string nsrbh = string.Empty;
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                user_id = UserAndSoftInfo.loginReturnInfo.USER_ID;
                nsrbh = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
            }
            NoticeControlBll bll = new NoticeControlBll();
            List<NoticeModel> outp = bll.getNoticeListUnreadAndisShow(user_id, nsrbh);
            if (outp != null)
            {
                /*需要过滤掉点击查看其他通知的弹框*/
                outp = outp.Where(o => o.popupType == "other").ToList();
            }
            // Without an orgID, only INFOTYPE 2 notices remain.
            if (string.IsNullOrEmpty(UserAndSoftInfo.orgID))
            {
                outp = outp.Where(o => o.INFOTYPE == 2).ToList();
            }
            // Distinct uses NoticeModel's Equals, which is reference equality unless the type
            // overrides it.
            outp = outp.ToList().Distinct().ToList();
            return outp;
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        #endregion
    }
}

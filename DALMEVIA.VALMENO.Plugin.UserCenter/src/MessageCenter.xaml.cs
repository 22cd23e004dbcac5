/*
 * Lists locally stored notices of category 2 for the logged-in user and taxpayer. Double-clicking
 * an unread one marks it read and reloads the whole list.
 */
using System.Windows.Controls;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 消息中心：本地保存的业务消息（INFOTYPE=2）
    /// </summary>
    public partial class MessageCenter : UserControl
    {
        NoticeControlBll bll = new NoticeControlBll();

        public MessageCenter()
        {
            InitializeComponent();
            // Loads during construction, so UserAndSoftInfo.loginReturnInfo must already be set
            // when this control is created.
            refresh();
        }

        /// <summary>
        /// 刷新消息列表
        /// </summary>
        public void refresh()
        {
            dataGrid.ItemsSource = bll.GetNoticeList(2, UserAndSoftInfo.loginReturnInfo.USER_ID, UserAndSoftInfo.taxpayer_No);
        }

        /// <summary>
        /// 双击消息标记为已读
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            NoticeModel notice = dataGrid.SelectedItem as NoticeModel;
            // Already-read notices and clicks outside any row are ignored: no call and no refresh.
            if (notice != null && !notice.ISREAD)
            {
                bll.ReadFlag(notice.ID);
                refresh();
            }
        }
    }
}

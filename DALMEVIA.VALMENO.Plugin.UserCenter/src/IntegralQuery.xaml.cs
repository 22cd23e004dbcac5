/*
 * Shows the user's score or experience records in a grid. On load it fetches the score record list
 * once, and _type picks which figure fills the title and value labels. Whatever the query returns,
 * the parent panel is made visible at the end.
 */
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 积分查询（0）/经验值查询（1）
    /// </summary>
    public partial class IntegralQuery : UserControl
    {
        private int _type;

        public IntegralQuery(int type)
        {
            InitializeComponent();
            _type = type;
        }

        /// <summary>
        /// 加载后查询记录，再显示宿主网格（PluginMainUI 先隐藏它）
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UserIntegralReturnModel m = UserBLL.GetScoreRecordList();
            // A null result, null data or any type other than "SUCCESS" leaves labels and grid
            // unfilled but still falls through to showing the host.
            if (m != null && m.data != null && "SUCCESS".Equals(m.type))
            {
                lblTitle.Text = _type == 0 ? "当前积分：" : "当前经验值：";
                lblValue.Text = _type == 0 ? m.data.personalIntegral : m.data.experience;
                dataGrid.ItemsSource = m.data.scoreRecord;
            }
            Panel host = this.Parent as Panel;
            if (host != null)
            {
                host.Visibility = Visibility.Visible;
            }
        }
    }
}

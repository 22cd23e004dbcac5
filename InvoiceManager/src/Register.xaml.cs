using DALMEVIA.VALMENO.MainApp.Notice;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// Register.xaml 的交互逻辑
    /// </summary>
    public partial class Register : UserControl
    {
        Grid _gdcenter;
        Grid _dpcenter;
        int _type = 1;// 1：征纳校验账号  2：税企公告账号
        public Register(Grid gdcenter, Grid dpcenter, int type)
        {
            InitializeComponent();
            _type = type;
            _gdcenter = gdcenter;
            _dpcenter = dpcenter;

            // 显示输入账号框;隐藏选择账号框；
            gd2.Visibility = Visibility.Visible;
            gd1.Visibility = Visibility.Hidden;
            // Clearing first keeps gd2 holding only one RegPage, so repeated clicks replace the
            // page instead of stacking another on top.
            gd2.Children.Clear();
            // Opens in the same state as the gdphone handler, with third argument 1 and _type
            // passed through unchanged.
            RegPage page = new RegPage(gd1, gd2, 1, _type);
            gd2.Children.Add(page);
        }
        /// <summary>
        /// 选择征纳校验账号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gdphone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gd2.Visibility = Visibility.Visible;
            gd1.Visibility = Visibility.Hidden;
            gd2.Children.Clear();

            RegPage page = new RegPage(gd1, gd2, 1, _type);
            gd2.Children.Add(page);
        }

        /// <summary>
        /// 选择通知账号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gdmail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gd2.Visibility = Visibility.Visible;
            gd1.Visibility = Visibility.Hidden;
            gd2.Children.Clear();

            // Differs from the gdphone handler only in the third argument, 2 instead of 1.
            RegPage page = new RegPage(gd1, gd2, 2, _type);
            gd2.Children.Add(page);
        }
    }
}

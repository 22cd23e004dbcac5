/*
 * Builds the login screen, which holds an individual-user login control and a manage-user login
 * control on two tabs, and picks which tab starts selected. Each constructor stores the two host
 * grids before calling loadPage, because the individual control is built with them. The
 * constructors differ only in how they choose the starting tab.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// LoginMain.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMainNew : UserControl
    {
        /// <summary>
        /// Host grids supplied by the caller. They are passed on unchanged to the individual login
        /// control.
        /// </summary>
        Grid _gdcenter;
        Grid _dpcenter;

        /// <summary>
        /// Used only by the first constructor, to read the last login record.
        /// </summary>
        LoginBLL loginbll = new LoginBLL();
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="gdcenter"></param>
        /// <param name="dpcenter"></param>
        public LoginMainNew(Grid gdcenter, Grid dpcenter)
        {
            InitializeComponent();
            _gdcenter = gdcenter;
            _dpcenter = dpcenter;
            //单位和个人都要加载
            loadPage();
            //判断上次登录是之何种类型登录
            LastLoginInfo info = loginbll.GetLastLoginInfo();
            // When a last login is on record, UserType 0 selects tab 0 and UserType 1 selects tab
            // 1, and any other value keeps the tab set by InitializeComponent. With no record, tab
            // 1 is shown.
            if (info != null)
            {
                if (info.UserType == 0)
                {
                    this.tab.SelectedIndex = 0;
                }
                else if (info.UserType == 1)
                {
                    this.tab.SelectedIndex = 1;
                }
            }
            else
            {
                this.tab.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// 返回使用
        /// </summary>
        /// <param name="gdcenter"></param>
        /// <param name="dpcenter"></param>
        /// <param name="isback"></param>
        public LoginMainNew(Grid gdcenter, Grid dpcenter, bool isback)
        {
            InitializeComponent();
            _gdcenter = gdcenter;
            _dpcenter = dpcenter;
            //单位和个人都要加载
            loadPage();
            tab.SelectedIndex = 0;
        }
        /// <summary>
        /// 返回使用
        /// </summary>
        /// <param name="gdcenter"></param>
        /// <param name="dpcenter"></param>
        /// <param name="logintype"></param>
        public LoginMainNew(Grid gdcenter, Grid dpcenter, string logintype)
        {
            InitializeComponent();
            _gdcenter = gdcenter;
            _dpcenter = dpcenter;
            //单位和个人都要加载
            loadPage();

            // The string maps to the tab index in reverse, so "1" opens tab 0 and "0" opens tab 1.
            // Any other string keeps the initial tab. A null logintype throws here.
            if (logintype.Equals("1"))
            {
                tab.SelectedIndex = 0;
            }
            else if (logintype.Equals("0"))
            {
                tab.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// 加载页面
        /// </summary>
        void loadPage()
        {
            // The individual control gets both host grids, while the manage control gets this
            // control's own gdMain grid.
            IndividualUserLogin indiuserlogin = new IndividualUserLogin(_gdcenter, _dpcenter);
            gdgruser.Children.Add(indiuserlogin);

            ManageUserLogin manageuserlogin = new ManageUserLogin(gdMain);
            gdManage.Children.Add(manageuserlogin);
        }
    }
}

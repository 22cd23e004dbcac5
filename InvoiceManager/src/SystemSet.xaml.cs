/*
 * Settings panel that shows the stored options of the SystemSettingBLL singleton in check boxes
 * and radio buttons, and writes each change the user makes straight back. The constructor builds
 * the controls, then initSetting reloads the settings and copies auto start, auto login, guide
 * display, close behaviour and message pop-up into the controls. Each Checked and Unchecked
 * handler reads the sender's state, assigns it to the matching SystemSettingBLL property and calls
 * SaveSetting at once, so there is no separate apply step. Changing the selected tab swaps the
 * background images of the three tab items so that the selected one looks highlighted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Common;
using DALMEVIA.VALMENO.BLL.Controls;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// SystemSet.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSet : UserControl
    {
        #region 构造函数&初始化

        public SystemSet()
        {
            // InitializeComponent creates the named controls from XAML, so it has to run before
            // initSetting writes to them.
            InitializeComponent();

            initSetting();
        }

            void initSetting()
            {
                // LoadSetting runs first so that the properties read below hold the stored values,
                // not whatever the singleton held before.
                SystemSettingBLL.Instance().LoadSetting();
                checkBoxAutoStart.IsChecked = SystemSettingBLL.Instance().AutoStart;
                checkBoxAutoLogin.IsChecked = SystemSettingBLL.Instance().AutoLogin;
                checkBoxAlwaysShowGuide.IsChecked = SystemSettingBLL.Instance().IsShowGuide;
                // One flag drives two radio buttons: true checks radioButtonCloseHide and false
                // checks radioButtonCloseExit, so exactly one of the pair is set on load.
                if (SystemSettingBLL.Instance().CloseMainFormHide)
                    this.radioButtonCloseHide.IsChecked = true;
                else
                    this.radioButtonCloseExit.IsChecked = true;

                this.checkBoxAutoPosMsg.IsChecked = SystemSettingBLL.Instance().AutoPopMsg;
            }

        #endregion

        #region 控件事件处理

        /// <summary>
        /// Auto start is applied to the system through AutoRunHelper before the flag is stored, and
        /// it is stored through SystemSettingBLL, the settings initSetting loads. The Unchecked
        /// handler mirrors this with false.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Casting IsChecked, a bool?, to bool expects a two-state box; a null value would make
            // the cast throw InvalidOperationException.
            CheckBox cb = (CheckBox)sender;
            AutoRunHelper.AutoStart((bool)cb.IsChecked);
            SystemSettingBLL.Instance().AutoStart = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// Every toggle stores the value and saves it at once; checkBoxAutoLogin_Unchecked stores
        /// the false state the same way.
        /// </summary>
        private void checkBoxAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().AutoLogin = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// The handler only writes when its sender is checked, and then it stores true, the value
        /// that initSetting shows as radioButtonCloseHide.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.IsChecked.Value)
            {
                SystemSettingBLL.Instance().CloseMainFormHide = true;
                SystemSettingBLL.Instance().SaveSetting();
            }
        }

        /// <summary>
        /// This is the counterpart of RadioButton_Checked and stores false, the value that
        /// initSetting shows as radioButtonCloseExit.
        /// </summary>
        private void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.IsChecked.Value)
            {
                SystemSettingBLL.Instance().CloseMainFormHide = false;
                SystemSettingBLL.Instance().SaveSetting();
            }
        }

        /// <summary>
        /// The message pop-up flag is saved as soon as it changes; initSetting reads it back into
        /// checkBoxAutoPosMsg.
        /// </summary>
        private void checkBoxAutoPosMsg_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().AutoPopMsg = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// IsChecked is false by the time this handler runs, so AutoRunHelper receives false and
        /// the stored AutoStart becomes false as well.
        /// </summary>
        private void checkBoxAutoStart_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            AutoRunHelper.AutoStart((bool)cb.IsChecked);
            SystemSettingBLL.Instance().AutoStart = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void checkBoxAutoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().AutoLogin = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void checkBoxAutoPosMsg_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().AutoPopMsg = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        private void tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Headers are compared with the localized strings from LanguageManager, so a match
            // needs the header text to equal the current language's strings; a header that matches
            // none of them leaves all backgrounds unchanged.
            TabItem item = (TabItem)this.tab.SelectedItem;
            if (item.Header.Equals(LanguageManager.GetLang().LogDlgSetting))
            {
                // Each branch sets all three items, giving the selected tab the image without the
                // _normal suffix and the other two the _normal images; for example, choosing the
                // login setting tab gives itemLogin login_bg1.png.
                this.itemLogin.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg1.png", UriKind.Relative)));
                this.itemMain.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg2_normal.png", UriKind.Relative)));
                this.itemMessge.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg3_normal.png", UriKind.Relative)));
            }
            else if (item.Header.Equals(LanguageManager.GetLang().LogDlgMainSet))
            {
                this.itemMessge.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg3_normal.png", UriKind.Relative)));
                this.itemLogin.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg1_normal.png", UriKind.Relative)));
                this.itemMain.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg2.png", UriKind.Relative)));
            }
            else if (item.Header.Equals(LanguageManager.GetLang().LogDlgMsgSet))
            {
                this.itemMessge.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg3.png", UriKind.Relative)));
                this.itemMain.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg2_normal.png", UriKind.Relative)));
                this.itemLogin.Background = new ImageBrush(new BitmapImage(new Uri("/InvoiceManager;component/Images/login_bg1_normal.png", UriKind.Relative)));
            }
        }

        /// <summary>
        /// The guide flag is saved right away and read back into checkBoxAlwaysShowGuide by
        /// initSetting the next time the panel is built.
        /// </summary>
        private void cbShowGuide_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().IsShowGuide = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        /// <summary>
        /// Here the sender is unchecked, so IsShowGuide is stored as false and saved.
        /// </summary>
        private void cbShowGuide_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            SystemSettingBLL.Instance().IsShowGuide = (bool)cb.IsChecked;
            SystemSettingBLL.Instance().SaveSetting();
        }

        #endregion
    }
}

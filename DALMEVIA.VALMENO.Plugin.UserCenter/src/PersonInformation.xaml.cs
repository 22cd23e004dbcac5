/*
 * Shows the logged-in user's profile read-only and lets it be edited and uploaded.
 * UserControl_Loaded fills the position and area lists and then calls Load, which fetches the
 * profile, binds it and selects matching entries; one button toggles between edit mode and saving.
 * Saving validates the edits, serializes them with data() and posts them. It then copies the
 * refreshed profile into the shared UserAndSoftInfo.loginReturnInfo and asks the main window, by
 * reflection, to refresh. Mobile and email change only through the main window's
 * CheckVerificationCode, after which they are read back from the server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;
using System;
using System.Reflection;
using System.Windows.Threading;
namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// PersonInformation.xaml 的交互逻辑
    /// </summary>
    public partial class PersonInformation : UserControl
    {
        /// <summary>
        /// Most recent profile fetched from the server; replaced by Load and by the mobile and
        /// email handlers.
        /// </summary>
        private uInfo userInfo;
        private bool isfirst = false;
        public PersonInformation()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 切换编辑状态，或提交修改数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnedit_Click(object sender, RoutedEventArgs e)
        {
            // The button caption doubles as the mode flag: "编辑" (Edit) enters edit mode and "保存"
            // (Save) submits. Changing either caption text without changing these comparisons
            // stops the toggle from working.
            if (btnedit.Content.Equals("编辑"))
            {
                lblmsg.Visibility = Visibility.Hidden;
                // Load may show the name cut to seven characters plus "...", while the tooltip
                // keeps the full name, so editing starts from the untruncated value.
                txtName.Text = txtName.ToolTip.ToString();
                txtName.IsReadOnly = false;
                txtName.BorderThickness = new Thickness(1);
                cbPositionName.Visibility = Visibility.Visible;
                txtPositionName.Visibility = Visibility.Hidden;
                cbAreaCode.Visibility = Visibility.Visible;
                cbAreaCode1.Visibility = Visibility.Visible;
                txtAreaName.Visibility = Visibility.Hidden;
                txtOfficePhone.IsReadOnly = false;
                txtOfficePhone.BorderThickness = new Thickness(1);
                txtFax.IsReadOnly = false;
                txtFax.BorderThickness = new Thickness(1);
                gdsex.Visibility = Visibility.Visible;
                txtSex.Visibility = Visibility.Hidden;
                try
                {

                    // Maps the displayed position name back to its PostID. If no post has that
                    // name, FirstOrDefault returns null, reading PostID throws, and the empty
                    // catch leaves the combo's current selection.
                    int key = Post.GetPost().Where(o => o.PostName.Equals(txtPositionName.Text)).FirstOrDefault().PostID;
                    cbPositionName.SelectedValue = key;
                }
                catch { }
                btnedit.Content = "保存";
            }
            else if (btnedit.Content.Equals("保存"))
            {
                if (string.IsNullOrEmpty(txtName.Text.Trim()))
                {
                    lblmsg.Visibility = Visibility.Visible;
                    lblmsg.Text = "请输入真实姓名！";
                    return;
                }
                // Validation stops at the first missing field, in the order name, position, area.
                // Only the child area combo is checked, because its value is what data() sends as
                // AREACODE.
                if (cbPositionName.SelectedIndex < 0)
                {
                    lblmsg.Visibility = Visibility.Visible;
                    lblmsg.Text = "请选择职位名称！";
                    return;
                }
                if (cbAreaCode1.SelectedValue == null)
                {
                    lblmsg.Visibility = Visibility.Visible;
                    lblmsg.Text = "请选择所在地区！";
                    return;
                }
                lblmsg.Visibility = Visibility.Hidden;
                // data() reads SelectedValue of both combo boxes; both selections are checked
                // above.
                string info = data();
                string message = "";
                tiripPackage package = CommonBLL.PostData(info, "ZXTFPGL_UPLOAD_PERSONAL", ref message);
                if (package != null)
                {
                    // On this return code the profile is fetched again, and its email, real name,
                    // position, area code and mobile are copied into the shared login info. Any
                    // other code shows the server's returnMessage and leaves edit mode on.
                    if (package.returnState.returnCode.Equals("00000000"))
                    {
                        uInfo newinfo = new UserBLL().GetUserInfo(UserAndSoftInfo.loginReturnInfo.TAXPAYERID, UserAndSoftInfo.loginReturnInfo.USER_NAME, UserAndSoftInfo.loginReturnInfo.ORGID, "0");
                        if (newinfo != null)
                        {
                            UserAndSoftInfo.loginReturnInfo.EMAIL = newinfo.EMAIL;
                            UserAndSoftInfo.loginReturnInfo.REALNAME = newinfo.REALNAME;
                            UserAndSoftInfo.loginReturnInfo.POSITION = newinfo.POSITION;
                            UserAndSoftInfo.loginReturnInfo.AREACODE = newinfo.areaCode;
                            UserAndSoftInfo.loginReturnInfo.MOBILE = newinfo.MOBILE;
                           
                        }
                        Window mainformui = Application.Current.MainWindow;
                        // GetMethod finds a public method named RefreshUserInfo on the main
                        // window's runtime type, and it is invoked with no arguments after the
                        // shared login info has been updated.
                        mainformui.GetType().GetMethod("RefreshUserInfo").Invoke(mainformui, null);
                      
                        lblmsg.Visibility = Visibility.Visible;
                        lblmsg.Text = "保存成功";
                        // Load re-reads the profile and re-selects the combos before the fields
                        // are locked again, so the read-only labels show what the server now
                        // holds; it also truncates the name again.
                        Load();
                        txtName.IsReadOnly = true;
                        txtName.BorderThickness = new Thickness(0);
                        cbPositionName.Visibility = Visibility.Hidden;
                        txtPositionName.Visibility = Visibility.Visible;
                        txtPositionName.Text = cbPositionName.Text;
                        cbAreaCode.Visibility = Visibility.Hidden;
                        cbAreaCode1.Visibility = Visibility.Hidden;
                        txtAreaName.Visibility = Visibility.Visible;
                        txtAreaName.Text = cbAreaCode.Text + "  " + cbAreaCode1.Text;
                        txtOfficePhone.IsReadOnly = true;
                        txtOfficePhone.BorderThickness = new Thickness(0);
                        txtTellNum.IsReadOnly = true;
                        txtTellNum.BorderThickness = new Thickness(0);
                        txtFax.IsReadOnly = true;
                        txtFax.BorderThickness = new Thickness(0);
                        txtEmail.IsReadOnly = true;
                        txtEmail.BorderThickness = new Thickness(0);
                        gdsex.Visibility = Visibility.Hidden;
                        txtSex.Visibility = Visibility.Visible;
                        // With neither radio button checked, txtSex keeps its previous text and
                        // tag; the tags "0" and "1" match the SEX codes used by Load and data().
                        if (rbsex.IsChecked.Value)
                        {
                            txtSex.Text = "男";
                            txtSex.Tag = "0";
                        }
                        if (rbsex1.IsChecked.Value)
                        {
                            txtSex.Text = "女";
                            txtSex.Tag = "1";
                        }
                        tellstate.Visibility = Visibility.Visible;
                        emailstate.Visibility = Visibility.Visible;
                        btnedit.Content = "编辑";
                    }
                    else
                    {
                        lblmsg.Visibility = Visibility.Visible;
                        lblmsg.Text = package.returnState.returnMessage;
                    }
                }
                else
                {
                    lblmsg.Visibility = Visibility.Visible;
                    lblmsg.Text = "上传信息失败";
                }
            }
        }

        /// <summary>
        /// 性别变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbsex_Checked(object sender, RoutedEventArgs e)
        {
            // Runs whenever a sex radio button becomes checked, including when Load sets
            // IsChecked, so the head image follows the stored sex. The path is built from the
            // application base directory, not the current directory.
            RadioButton rb = (RadioButton)sender;
            string path = AppDomain.CurrentDomain.BaseDirectory;
            if (rb.Content.Equals("男"))
            {
                path += @"Resource\UserCernerImg\nan.png";
            }
            else if (rb.Content.Equals("女"))
            {
                path += @"Resource\UserCernerImg\nv.png";
            }
            BitmapImage srcImg = new BitmapImage(new Uri(path, UriKind.Absolute));
            imghead.Source = srcImg;
        }
        /// <summary>
        /// 修改手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tellstate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window mainformui = Application.Current.MainWindow;
            System.Reflection.MethodInfo info = mainformui.GetType().GetMethod("CheckVerificationCode");
            // The main window handles verification of the shown mobile number with flag 1, while
            // the email handler passes 0. Only a true result triggers a fresh server read, so the
            // box then shows the number the server stores.
            if (((bool)info.Invoke(mainformui, new object[] { txtTellNum.Text, 1 })))
            {

                UserBLL ub = new UserBLL();
                userInfo = ub.GetUserInfo(UserAndSoftInfo.loginReturnInfo.TAXPAYERID, UserAndSoftInfo.loginReturnInfo.USER_NAME, UserAndSoftInfo.loginReturnInfo.ORGID, "0");
                if (userInfo != null)
                {
                    txtTellNum.Text = userInfo.MOBILE;
                }
            }
        }
        /// <summary>
        /// 修改邮箱
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void emailstate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window mainformui = Application.Current.MainWindow;
            System.Reflection.MethodInfo info = mainformui.GetType().GetMethod("CheckVerificationCode");
            if (((bool)info.Invoke(mainformui, new object[] { txtEmail.Text, 0 })))
            {
                UserBLL ub = new UserBLL();
                userInfo = ub.GetUserInfo(UserAndSoftInfo.loginReturnInfo.TAXPAYERID, UserAndSoftInfo.loginReturnInfo.USER_NAME, UserAndSoftInfo.loginReturnInfo.ORGID, "0");
                if (userInfo != null)
                {
                    txtEmail.Text = userInfo.EMAIL;
                }
            }
        }


        public void Load()
        {
            // The edit button is disabled while fetching and stays disabled if no profile comes
            // back, so edit and save are never offered without a profile.
            btnedit.IsEnabled = false;
            UserBLL ub = new UserBLL();
            userInfo = ub.GetUserInfo(UserAndSoftInfo.loginReturnInfo.TAXPAYERID, UserAndSoftInfo.loginReturnInfo.USER_NAME, UserAndSoftInfo.loginReturnInfo.ORGID, "0");
            if (userInfo == null)
            {
                btnedit.IsEnabled = false;
                return;
            }
            else
            {
                btnedit.IsEnabled = true;
            }

            grid.DataContext = userInfo;
            if (userInfo != null)
            {
                // Names of seven or more characters are cut. For example, "ABCDEFGHIJ" becomes
                // "ABCDEFG...", and a name of exactly seven characters also gains the ellipsis.
                if (userInfo.REALNAME.Length >= 7)
                {
                    txtName.Text = userInfo.REALNAME.Substring(0, 7) + "...";
                }
                else
                {
                    txtName.Text = userInfo.REALNAME;
                }
                txtName.ToolTip = userInfo.REALNAME;
              
                // An empty POSITION leaves the combo's selection as it was; the read-only label
                // then copies whatever text the combo shows.
                if (userInfo.POSITION != "")
                {
                    cbPositionName.SelectedValue = userInfo.POSITION;
                }
                txtPositionName.Text = cbPositionName.Text;
                if (!string.IsNullOrEmpty(userInfo.PAreaCode))
                {
                    // Setting the parent value can raise cbAreaCode_SelectionChanged, which
                    // selects the first child. The child list is loaded again here and then set to
                    // the stored areaCode, so the user's own district ends up selected.
                    cbAreaCode.SelectedValue = userInfo.PAreaCode;
                    AreaInfoResult areainfo = CommonBLL.GetAreaInfo(cbAreaCode.SelectedValue.ToString());
                    // When ERROR is not "1", the child list keeps its previous items and the
                    // stored code is looked up among those.
                    if (areainfo.ERROR.Equals("1"))
                    {
                        List<AreaInfo> areaResult = areainfo.List;
                        cbAreaCode1.ItemsSource = areaResult;
                        cbAreaCode1.DisplayMemberPath = "areaName";
                        cbAreaCode1.SelectedValuePath = "areaCode";
                    }
                    cbAreaCode1.SelectedValue = userInfo.areaCode;
                    txtAreaName.Text = cbAreaCode.Text + "  " + cbAreaCode1.Text;
                }
                gdsex.Visibility = Visibility.Hidden;
                // SEX "0" maps to 男 (male) and "1" to 女 (female). Checking a radio button raises
                // rbsex_Checked, which sets the matching head image; any other value leaves the
                // radios unset and shows the default head image.
                if (userInfo.SEX.Equals("0"))
                {
                    txtSex.Text = "男";
                    rbsex.IsChecked = true;
                }
                else if (userInfo.SEX.Equals("1"))
                {
                    txtSex.Text = "女";
                    rbsex1.IsChecked = true;
                }
                else
                {
                    BitmapImage srcImg = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Resource\UserCernerImg\head.png", UriKind.Absolute));
                    imghead.Source = srcImg;
                }
       
                
                

            }
        }
        /// <summary>
        /// Builds the upload payload from the current field values and the shared login
        /// identifiers. Callers must ensure both combos have a selection, because
        /// SelectedValue.ToString() is called directly.
        /// </summary>
        private string data()
        {
            uInfo userMessage = new uInfo()
            {
                ORGID = UserAndSoftInfo.loginReturnInfo.ORGID,
                TAXPAYERID = UserAndSoftInfo.loginReturnInfo.TAXPAYERID,
                EMAIL = txtEmail.Text,
                FAX = txtFax.Text,
                USERNAME = UserAndSoftInfo.loginReturnInfo.USER_NAME,
                REALNAME = txtName.Text,
                POSITION = cbPositionName.SelectedValue.ToString(),
                AREACODE = cbAreaCode1.SelectedValue.ToString(),
                PHONE = txtOfficePhone.Text,
                MOBILE = txtTellNum.Text,
                IP = NetWorkHelper.GetAddressIP(),
                CLIENTVERSION = UserAndSoftInfo.loginReturnInfo.CLIENTVERSION
            };
            if (rbsex.IsChecked.Value)
            {
                userMessage.SEX = "0";
            }
            if (rbsex1.IsChecked.Value)
            {
                userMessage.SEX = "1";
            }
            return XmlHelper.Serializer(userMessage);
        }
        /// <summary>
        /// 选择地市级后加为市辖区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbAreaCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // SelectedValue is null while no item is selected, for instance right after
            // ItemsSource is assigned; nothing is fetched then.
            if (cbAreaCode.SelectedValue == null)
            {
                return;
            }
            AreaInfoResult areainfo = CommonBLL.GetAreaInfo(cbAreaCode.SelectedValue.ToString());
            if (areainfo.ERROR.Equals("1"))
            {
                List<AreaInfo> areaResult = areainfo.List;
                cbAreaCode1.ItemsSource = areaResult;
                cbAreaCode1.DisplayMemberPath = "areaName";
                cbAreaCode1.SelectedValuePath = "areaCode";
                // Selecting the first child keeps cbAreaCode1.SelectedValue non-null after each
                // successful parent change.
                cbAreaCode1.SelectedIndex = 0;
            }
            else
            {
                // Clearing the source empties the child selection, so saving then stops with the
                // area message.
                cbAreaCode1.ItemsSource = null;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The lists are filled before Load runs, because Load selects by value, which can only
            // match items already in ItemsSource.
            cbPositionName.ItemsSource = Post.GetPost();
            cbPositionName.DisplayMemberPath = "PostName";
            cbPositionName.SelectedValuePath = "PostID";
            // An empty code requests the top-level areas. Selecting index 0 then raises
            // cbAreaCode_SelectionChanged, which fills the child list before Load picks the stored
            // values.
            AreaInfoResult areainfo = CommonBLL.GetAreaInfo("");
            if (areainfo.ERROR.Equals("1"))
            {
                List<AreaInfo> areaResult = areainfo.List;
                cbAreaCode.ItemsSource = areaResult;
                cbAreaCode.DisplayMemberPath = "areaName";
                cbAreaCode.SelectedValuePath = "areaCode";
                cbAreaCode.SelectedIndex = 0;
            }
            Load();
            isfirst = true;
          
        }
    }

}

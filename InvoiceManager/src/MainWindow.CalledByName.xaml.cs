/*
 * Gives other windows and plugins main-window methods to call by name; most are one-line aliases
 * forwarding to shared implementations. Every login-screen call ends in ShowLoginMain, which
 * clears the centre grid, hides the main and full-region areas and shows a new login control.
 * ShowMainPanel reverses this after fetching the user's token. RefreshMessage recounts unread
 * notices, and the two dialog helpers put a control inside a BaseForm and report whether it closed
 * with true.
 */
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.MainApp.UserRegPage;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 其他窗口/插件按名称（含反射）调用的主窗体方法，转到主窗体已有的实现上
    /// </summary>
    public partial class MainWindow : Window, IMainForm
    {
        /// <summary>
        /// 本地快捷登录事件
        /// </summary>
        public event AutoLogin autoLogin;

        /// <summary>
        /// 显示本地登录界面（个人/管理用户）
        /// </summary>
        public void Login(bool isback)
        {
            ShowLoginMain(new LoginMainNew(gdcenter, dpcenter, isback));
        }

        /// <summary>
        /// 返回本地登录界面，logintype："1" 个人用户，"0" 管理用户
        /// </summary>
        public void LoginTurn(string logintype)
        {
            ShowLoginMain(new LoginMainNew(gdcenter, dpcenter, logintype));
        }

        public void GotoLoginUI(string logintype)
        {
            LoginTurn(logintype);
        }

        public void ReLoadMain(string from)
        {
            ShowLoginMain(new LoginMainNew(gdcenter, dpcenter));
        }

        private void ShowLoginMain(LoginMainNew loginMain)
        {
            // Index -1 leaves no navigation tab selected while the login control is shown.
            tabtopPanl.SelectedIndex = -1;
            // Clearing before adding leaves the grid holding only the new login control.
            gdcenter.Children.Clear();
            gridFullRegionContainer.Visibility = Visibility.Hidden;
            dpcenter.Visibility = Visibility.Hidden;
            gdcenter.Visibility = Visibility.Visible;
            gdcenter.Children.Add(loginMain);
        }

        /// <summary>
        /// 本地登录成功后显示主界面；先换成该用户的JWT（游客的JWT留在本地，退出登录时恢复）
        /// </summary>
        public void ShowMainPanel()
        {
            // The user's token is fetched before the panel appears and before SuccessLogin runs.
            getJWT(UserAndSoftInfo.loginReturnInfo.USER_ID);
            gdcenter.Children.Clear();
            gdcenter.Visibility = Visibility.Collapsed;
            dpcenter.Visibility = Visibility.Visible;
            SuccessLogin();
            // Selects the first tab only after the main panel is visible again.
            tabtopPanl.SelectedIndex = 0;
        }

        public void UpdateLogLabel()
        {
            ShowMainPanel();
        }

        /// <summary>
        /// 切换用户（如未登录时点击广告）：显示本地登录界面
        /// </summary>
        public void SwitchUser(bool isback)
        {
            Login(isback);
        }

        /// <summary>
        /// 按插件名选中导航标签（标签的 Tag 为导航的 pluginName，如 016 传的 "AppCenter"）
        /// </summary>
        public void SetSelectedTab(string pluginName)
        {
            foreach (TabItem item in tabtopPanl.Items)
            {
                // Tag is compared by string equality; pluginName must not be null, and when no tab
                // matches the selection does not change.
                if (pluginName.Equals(item.Tag))
                {
                    // Selection uses the matched tab's TabIndex, not its position in Items, so the
                    // two must agree for the right tab to open.
                    tabtopPanl.SelectedIndex = item.TabIndex;
                    return;
                }
            }
        }

        public void MaskWindow()
        {
            ShowMainShade();
        }

        public void SetMaskWindow()
        {
            ShowMainShade();
        }

        public void CloseWindow()
        {
            HiddenMainShade();
        }

        public void ResetWindow()
        {
            HiddenMainShade();
        }

        public void ShowNetMessage()
        {
            NetworkState();
        }

        /// <summary>
        /// 刷新消息中心（未读数）：按 messageApp 的取法数本地未读的重要通知(0)、待办(1)、消息(2)，设到个人信息浮窗的角标上
        /// </summary>
        public void RefreshMessage()
        {
            // The message-center plugin is re-shown only if it has been loaded.
            if (_plugins != null && _plugins.ContainsKey("MessageCenter"))
            {
                _plugins["MessageCenter"].PluginMainFormShow(null);
            }
            // With no logged-in user the counts are skipped and the badge keeps its previous
            // values.
            if (UserAndSoftInfo.loginReturnInfo != null)
            {
                NoticeControlBll ncbl = new NoticeControlBll();
                string userId = UserAndSoftInfo.loginReturnInfo.USER_ID, tax = UserAndSoftInfo.loginReturnInfo.TAXPAYERID;
                // Each category is queried separately and only each list's Count is used; for
                // example 3 notices, 0 to-dos and 5 messages set "3", "0", "5".
                SetUnReadMessageCout(ncbl.UnreadNotice(0, userId, tax).Count.ToString(), ncbl.UnreadNotice(1, userId, tax).Count.ToString(), ncbl.UnreadNotice(2, userId, tax).Count.ToString());
            }
        }

        public void GetUnReadCount()
        {
            RefreshMessage();
        }

        public void RefushMsg()
        {
            RefreshMessage();
        }

        /// <summary>
        /// 取消订阅消息
        /// </summary>
        public void StopMq(string[] topics)
        {
            MqttClientUtil.GetInstance().Unsubscribe(topics);
        }

        /// <summary>
        /// 修改手机号/邮箱前校验验证码，type：1 手机，0 邮箱
        /// </summary>
        public bool CheckVerificationCode(string account, int type)
        {
            BaseForm form = new BaseForm();
            form.Width = 461;
            form.Height = 324;
            form.lbltitle.Text = type == 1 ? "修改手机号" : "修改邮箱";
            form.Title = form.lbltitle.Text;
            form.gdMain.Children.Add(new CheckoutVerificationCode(form, account, type));
            // ShowDialog gives null or false when not closed with a true result, and both become
            // false here.
            return form.ShowDialog() == true;
        }

        /// <summary>
        /// 登记/关联企业，type 为 "1" 时关联企业；关联成功返回 true
        /// </summary>
        public bool TaxCertificateShow(string title, string type)
        {
            BaseForm form = new BaseForm();
            form.Width = 540;
            form.Height = 460;
            form.lbltitle.Text = title;
            form.Title = title;
            // Only type "1" turns on association; any other value, null included, registers.
            EnterpriseReg er = new EnterpriseReg(form, "", type == "1");
            form.gdMain.Children.Add(er);
            return form.ShowDialog() == true;
        }
    }
}

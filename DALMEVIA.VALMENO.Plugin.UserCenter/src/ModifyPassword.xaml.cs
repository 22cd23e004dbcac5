/*
 * Validates a password-change form in a fixed order and sends the current and new passwords to the
 * server as XML only when every check passes. The checks run top to bottom: current password
 * present, new password present, new password accepted by PasswordHelper.isPwd, confirmation
 * present, confirmation equal to the new password. The first failure shows its message in lblmsg
 * and stops. The user's identifiers come from the shared UserAndSoftInfo.loginReturnInfo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// ModifyPassword.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyPassword : UserControl
    {
        public ModifyPassword()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtCurPwd.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "请输入当前密码";
                txtCurPwd.Focus();
                return;
            }
            lblmsg.Text = "*";

            if (string.IsNullOrEmpty(txtNewPwd.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "请输入新密码";
                txtNewPwd.Focus();
                return;
            }
            lblmsg.Text = "*";

            // Unlike the other checks, a rule failure does not move focus, so the caret stays
            // where it was.
            if (!PasswordHelper.isPwd(txtNewPwd.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "密码不符合规则！规则是6-15位字母和数字组合！";
                return;
            }

            if (string.IsNullOrEmpty(txtNewPwd1.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "请输入确认密码";
                txtNewPwd1.Focus();
                return;
            }
            lblmsg.Text = "*";

            // Equals is an ordinal, case-sensitive comparison, so "Abc123" and "abc123" count as
            // different.
            if (!txtNewPwd.Password.Equals(txtNewPwd1.Password))
            {
                 lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "新密码与确认密码不一致";
                txtNewPwd1.Focus();
                return;
            }
            lblmsg.Text = "*";

            UpPwd uppwd = new UpPwd()
            {
                TAXPAYERID = UserAndSoftInfo.loginReturnInfo.TAXPAYERID,
                ORGID = UserAndSoftInfo.loginReturnInfo.ORGID,
                USERNAME = UserAndSoftInfo.loginReturnInfo.USER_NAME,
                USERTYPE = 0.ToString(),
                USERPWD = txtCurPwd.Password,
                NEWPWD = txtNewPwd.Password,
                IP = NetWorkHelper.GetAddressIP(),
                
            };
            string info = XmlHelper.Serializer(uppwd);
            string message = "";
            // PostData sends the XML under the "ZXTFPGL_CHANGEPWD" operation name; when it returns
            // null, the message area is not updated here.
            tiripPackage package = CommonBLL.PostData(info, "ZXTFPGL_CHANGEPWD", ref message);
            if (package != null)
            {
                // Only a return code exactly equal to this string clears the three password boxes.
                // Any other code shows the server's returnMessage and keeps the typed passwords.
                if (package.returnState.returnCode.Equals("00000000"))
                {
                    txtCurPwd.Password = string.Empty;
                    txtNewPwd.Password = string.Empty;
                    txtNewPwd1.Password = string.Empty;
                    lblmsg.Visibility = Visibility.Visible;
                    lblmsg.Text = "修改成功";
                }
                else
                {
                   lblmsg.Visibility = Visibility.Visible;
                    lblmsg.Text = package.returnState.returnMessage;
                }
            }
        }
    }
}

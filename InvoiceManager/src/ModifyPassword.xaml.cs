/*
 * Checks a new password typed twice, then sends it to the server in an XML request and returns the
 * main window to its login screen once the server accepts it. The caller supplies the request
 * type, mail and mobile number when it creates the control, and these are copied into the request.
 * The type also decides whether the mobile number or the mail address becomes the global user
 * name. Both the success path and the back button switch screens by calling GotoLoginUI on the
 * main window through reflection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.MainApp
{
	/// <summary>
	/// ModifyPassword.xaml 的交互逻辑
	/// </summary>
	public partial class ModifyPassword : UserControl
	{
	    /// <summary>
	    /// Compared with ByMobile to choose which contact value becomes UserAndSoftInfo.userName,
	    /// and sent unchanged as the request TYPE.
	    /// </summary>
	    private string _type;
	    private string _mail;
	    private string _mobile;
	    /// <summary>按手机号找回密码（ForgotPassword 传入的类型）</summary>
	    public const string ByMobile = "01";

        public ModifyPassword(string type, string mail, string mobile)
		{
			this.InitializeComponent();
		    _type = type;
		    _mail = mail;
		    _mobile = mobile;
		}

	    private void btnok_Click(object sender, RoutedEventArgs e)
	    {
	        // The checks run in a fixed order (new password present, repeat present, both equal,
	        // format rule), and the first one that fails shows a message and returns without
	        // posting anything.
	        if (string.IsNullOrEmpty(this.pbPwd.Password))
	        {
	            MessageBoxHelper.Show("密码不能为空,请重新输入！");
                this.pbPwd.Focus();
	            return;
	        }

	        this.lblmsg.Content = "";


	        if (string.IsNullOrEmpty(this.pbpwd1.Password))
	        {
	            MessageBoxHelper.Show("重复密码不能为空,请重新输入！");
                this.pbpwd1.Focus();
	            return;
	        }
	        this.lblmsg1.Content = "";

	        // string.Equals is ordinal and case-sensitive, so "Abc12!" and "abc12!" count as
	        // different.
	        if (!this.pbPwd.Password.Equals(this.pbpwd1.Password))
	        {
                MessageBoxHelper.Show("两次密码不一致,请重新输入！");
                this.pbpwd1.Focus();
	            this.lblmsg.Content = "";
	            return;
	        }
	        this.lblmsg.Content = "";
	        this.lblmsg1.Content = "";

	        // Only the first box is format-checked, because the step above has already shown that
	        // both boxes are equal.
	        if (!PasswordHelper.isPwd(this.pbPwd.Password))
	        {
	            MessageBoxHelper.Show("密码必须是6到20位，由数字、大小写字母和符号组成");
	            return;
	        }

	        PostModifyPassword();

	    }

	    private void PostModifyPassword()
	    {
	        ModifyPwd pwd = new ModifyPwd();
	        pwd.NSRSBH = "";
	        pwd.MAIL = _mail;
	        pwd.MOBILE = _mobile;
	        pwd.TYPE = _type;
	        pwd.NEWPASSWORD = this.pbPwd.Password;

            // The global user name is set before the request is sent, so it changes even when the
            // server rejects the request or the call fails.
            if (_type == ByMobile)
            {
                UserAndSoftInfo.userName = _mobile;
            }
            else
            {
                UserAndSoftInfo.userName = _mail;
            }

	        string strPostData = XmlHelper.Serializer<ModifyPwd>(pwd);
	        string errMsg = "";
	        tiripPackage tirip = CommonBLL.PostData(strPostData, "ModifyPwd", ref errMsg);
	        // PostData returning null is reported as a generic failure, and the text it writes
	        // into errMsg is not displayed.
	        if (tirip != null)
	        {
	            // Only the return code "1" counts as success; for any other code the server's
	            // returnMessage is shown and the user stays on this screen.
	            if (tirip.returnState.returnCode.Equals("1"))
	            {
	                MessageBoxHelper.Show("修改密码成功，请使用新密码宁开票正式登录报税软件!");
                    Window currentWin = System.Windows.Application.Current.MainWindow;
	                // The main window's runtime type must expose a public method named GotoLoginUI
	                // that takes one argument, otherwise GetMethod returns null and the Invoke
	                // call throws.
	                currentWin.GetType().GetMethod("GotoLoginUI").Invoke(currentWin, new object[] { "01" });
	            }
	            else
	            {
	                MessageBoxHelper.Show(tirip.returnState.returnMessage);
	            }
	        }
	        else
	        {
                MessageBoxHelper.Show("由于发生异常，设置密码失败！");
	        }
	    }

	    private void btnback_Click(object sender, RoutedEventArgs e)
	    {
	        // Goes back to the same login screen as the success path, without sending a request.
	        Window currentWin = System.Windows.Application.Current.MainWindow;
	        currentWin.GetType().GetMethod("GotoLoginUI").Invoke(currentWin, new object[] {"01"});
	    }
	}
}

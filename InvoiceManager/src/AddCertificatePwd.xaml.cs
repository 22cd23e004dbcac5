/*
 * Dialog that asks for a certificate password for the given disc model. It checks the password
 * locally first, then against the device, and stores it in the model only when the device accepts
 * it. The caller reads DialogResult: true means certificatePwd was set, and false means the user
 * closed the dialog with either close control. A rejected password keeps the window open and puts
 * focus back in the password box, so the user can retry without reopening.
 */
using log4net;
using System.Windows;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using System;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// AddCertificatePwd.xaml 的交互逻辑
    /// </summary>
    public partial class AddCertificatePwd : System.Windows.Window
    {
        /// <summary>
        /// The constructor replaces this with its argument, and the accepted password is written to
        /// that instance.
        /// </summary>
        public TaxdiscModel _taxdiscModel = new TaxdiscModel();
        public string path = AppDomain.CurrentDomain.BaseDirectory + "\\TaxDiskPwdNum.ini";
        public AddCertificatePwd(TaxdiscModel taxdiscData)
        {
            InitializeComponent();
            _taxdiscModel = taxdiscData;
        }
        
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void x_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 保存口令
        /// </summary>
        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            
            if (string.IsNullOrEmpty(txtpwd.Password))
            {
                MessageBoxHelper.Show("请输入证书口令密码", "提示", MessageBoxButton.OK, 347, 187);
                txtpwd.Focus();
                return;
            }
            // The minimum length depends on discType: "1" needs at least 8 characters and "2" at
            // least 6. Any other type skips the length check and goes straight on.
            if (_taxdiscModel.discType.Equals("1"))
            {
                if( txtpwd.Password.Length < 8) {
                    MessageBoxHelper.Show("金税盘口令要求大于等于8位", "提示", MessageBoxButton.OK, 347, 187);
                    txtpwd.Focus();
                    return;
                }
            }
            else if (_taxdiscModel.discType.Equals("2"))
            {
                if (txtpwd.Password.Length < 6)
                {
                    MessageBoxHelper.Show("税控盘口令要求大于等于6位", "提示", MessageBoxButton.OK, 347, 187);
                    txtpwd.Focus();
                    return;
                }
            }
            // When offline, the main window's public NetworkState method is called by reflection
            // and the device check is not attempted.
            if (!NetWorkHelper.IsConnectedInternet())
            {
                Window curr = Application.Current.MainWindow;
                System.Reflection.MethodInfo hideShadeMethod = curr.GetType().GetMethod("NetworkState");
                hideShadeMethod.Invoke(curr, null);
                txtpwd.Focus();
                return;
            }
            //1	金税盘
            //2	税控盘
            msg result = DriveCheckHelper.CheckPwd(int.Parse(_taxdiscModel.discType), txtpwd.Password);

            // A nonzero code is a failure. The remaining-tries count is the single character right
            // after the 9-character marker "0x381063C" in msgData; for example, "...0x381063C3..."
            // gives "3".
            if (result.code != 0)
            {
                string returnPwdErrorNum = "";

                if (result.msgData.IndexOf("0x381063C") > -1)
                {
                    returnPwdErrorNum = result.msgData.Substring(result.msgData.IndexOf("0x381063C") + 9, 1);
                }
                // A count of 0 shows the locked message, 1 or 2 shows the long warning, and any
                // other count shows the short retry message. When there is no marker, msgData
                // itself is shown.
                if (!string.IsNullOrEmpty(returnPwdErrorNum) && int.Parse(returnPwdErrorNum).Equals(0))
                {
                    string str = "税务数字证书已被锁死，请您携带盘及相关证件前往税务机关解锁！";

                    MessageBoxHelper.Show(str, "提示", MessageBoxButton.OK, 347, 187);
                    txtpwd.Focus();
                    return;
                }
                else if (!string.IsNullOrEmpty(returnPwdErrorNum) && int.Parse(returnPwdErrorNum) <= 2)
                {
                    string str = "  打开加密设备时验证用户口令失败，您还剩\r\n\r\n" + returnPwdErrorNum + "次重试机会！\r\n\r\n  继续输错口令将导致证书锁死，将无法开票\r\n\r\n及勾选认证，请您谨慎操作！\r\n\r\n  提示：成功登录开票软件后即可恢复口令重\r\n\r\n试次数";
                    MessageBoxHelper.Show(str, "提示", MessageBoxButton.OK, 347, 187);

                    txtpwd.Focus();
                    return;
                    
                }
                else if (!string.IsNullOrEmpty(returnPwdErrorNum))
                {
                    string str = "     打开加密设备时验证用户口令失败，\r\n\r\n     您还剩" + returnPwdErrorNum + "次重试机会！";
                    MessageBoxHelper.Show(str, "提示", MessageBoxButton.OK, 347, 187);
                    txtpwd.Focus();
                    return;
                }
                else
                {
                    MessageBoxHelper.Show(result.msgData, "提示", MessageBoxButton.OK, 347, 187);
                    txtpwd.Focus();
                    return;
                }
               
                
            }
            // Reached only when the device check returns code 0.
            this.DialogResult = true;
            _taxdiscModel.certificatePwd = txtpwd.Password;
            this.Close();
        }

        /// <summary>
        /// Clicking the close image cancels in the same way as the x button.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
    }
}

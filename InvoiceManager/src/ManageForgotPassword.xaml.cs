/*
 * Resets the enterprise admin password. btntax_Click can fill in the taxpayer id from an inserted
 * tax disk. It gets the disk type, picks the key id for that type, and runs the Cryp check and the
 * drive check before reading the disk info and closing the device. btnok_Click validates the id
 * and both password boxes and looks up the local org record. It then posts the new password to the
 * updateAdminPass service. On success, and also from btnback_Click, it calls the main window's
 * LoginTurn with "0" to go back to the login view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.Common;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;
using TaxDiskOperationLibrary;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// ManageForgotPassword.xaml 的交互逻辑
    /// </summary>
    public partial class ManageForgotPassword : UserControl
    {
        public ManageForgotPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 税盘读取企业纳税人识别号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btntax_Click(object sender, RoutedEventArgs e)
        {
            // A type of 0 means no tax disk is present, so the user is asked to insert one and
            // nothing else runs.
            int id = TaxDiskOperationHelper.GetTaxDiskType();
            string ukeyId = "";
            if (id == 0)
            {
                MessageBoxHelper.ShowNoCenter("需要使用税盘验证，请插入税盘后重试！", ResStrInfo.Tips, true, MessageBoxButton.OK, 370, 220);
                return;
            }
            else if (id == 1)
            {
                // Types 1 to 3 each use their own fixed key id and type 4 uses an empty one. A
                // type that matches none of the branches also keeps the empty id and still goes on
                // to the checks below.
                ukeyId = "520702199999992222222";
            }
            else if (id == 2)
            {
                ukeyId = "520702199999993333333";
            }
            else if (id == 3)
            {
                ukeyId = "520702199999995555555";
            }
            else if (id == 4)
            {
                ukeyId = "";
            }
            else if (id == (int)TaxDiskException.NO_FIND_DRIVE)
            {
                MessageBoxHelper.Show("没有找到其他盘符", ResStrInfo.Tips, MessageBoxButton.OK, 347, 187);
                return;
            }
            // Only code 0 goes on to read the disk. ERROR_USBKEY and RESTORE_TAXDAKKeY open the
            // driver installation dialog, and any other code shows the returned msgData.
            MessageInfo reg = TaxDiskOperationHelper.Cryp(ukeyId);//判断是否为正确的税盘
            if (reg.code == 0)
            {
                // A nonzero drive check code also opens driver installation instead of reading the
                // disk.
                MessageInfo state = TaxDiskOperationHelper.DriveCheck(ukeyId, "");//判断底盘
                if (state.code != 0)
                {
                    DriveCheckHelper.DriveInstallation(null, 0);
                }
                else
                {
                    string strtip = "";
                    // Problems are reported through strtip. The taxpayer id box is filled only
                    // when the tip stays empty and the result is not null.
                    TaxDiskInfo taxinfo = TaxDiskOperationHelper.GetTaxDiskInfo(ref strtip, ukeyId, "");
                    if (string.IsNullOrEmpty(strtip))
                    {
                        if (taxinfo != null)
                        {
                            tbNsrsbh.Text = taxinfo.TaxpayerId;
                        }
                    }
                    else
                    {
                        MessageBoxHelper.Show(strtip + "，请重新读取！", ResStrInfo.Tips, MessageBoxButton.OK, 347, 187);
                        return;
                    }
                }
            }
            else if (reg.code == (int)TaxDiskException.ERROR_USBKEY)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
            }
            else if (reg.code == (int)TaxDiskException.RESTORE_TAXDAKKeY)
            {
                DriveCheckHelper.DriveInstallation(null, 0);
            }
            else
            {
                MessageBoxHelper.Show(reg.msgData, ResStrInfo.Tips, MessageBoxButton.OK, 347, 187);
            }
            // Reached by every branch that does not return early, including the driver
            // installation and message paths.
            TaxDiskOperationHelper.CloseDevice();
        }

        private void btnok_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure, which is shown in lblmsg.
            // Both passwords must pass PasswordHelper.isPwd and must match.
            if (string.IsNullOrEmpty(tbNsrsbh.Text))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "请输入当前企业纳税人识别号！";
                return;
            }
            else if (string.IsNullOrEmpty(pw1.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "新密码不能为空！";
                return;
            }
            else if (!PasswordHelper.isPwd(pw1.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "密码格式不正确！";
                return;
            }
            else if (string.IsNullOrEmpty(pw2.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "确认密码不能为空！";
                return;
            } 
            else if (!PasswordHelper.isPwd(pw2.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "密码格式不正确！";
                return;
            }
            else if (!pw2.Password.Equals(pw1.Password))
            {
                lblmsg.Visibility = Visibility.Visible;
                lblmsg.Text = "两次输密码不一致！";
                return;
            }
            else
            {
                EnterpriseBLL entbll = new EnterpriseBLL();
                // A null result means this taxpayer id has no local org record yet, which the user
                // is told is still syncing.
                CompanyInfoModel orginfo = entbll.GetUserOrg(tbNsrsbh.Text);
                if (orginfo != null)
                {
                    // The shared user name is set to admin before posting and stays set whatever
                    // the reply is.
                    UserAndSoftInfo.userName = "admin";
                    ManageUpdataPwd updatapwd = new ManageUpdataPwd() { ORGID = orginfo.orgId, NEWPASSWORD = pw1.Password };
                    // The request body is the XML form of the org id and the new password.
                    string strreq = XmlHelper.Serializer<ManageUpdataPwd>(updatapwd);
                    string tip = "";

                    tiripPackage tiprip = CommonBLL.PostData(strreq, "InvoiceManage/updateAdminPass", ref tip);
                    // A null package shows nothing. Only returnCode "0000" counts as success, and
                    // other codes show the server's returnMessage.
                    if (tiprip != null)
                    {
                        if (tiprip.returnState.returnCode.Equals("0000"))
                        {
                            MessageBoxHelper.Show("密码重置成功！请重新登录", ResStrInfo.Tips, MessageBoxButton.OK, 347, 187);
                            // LoginTurn is looked up by name on the main window's runtime type
                            // through reflection, and is called with "0".
                            Window window = System.Windows.Application.Current.MainWindow;
                            System.Reflection.MethodInfo method = window.GetType().GetMethod("LoginTurn");
                            method.Invoke(window, new object[] { "0" });
                        }
                        else
                        {
                            MessageBoxHelper.Show(tiprip.returnState.returnMessage, ResStrInfo.Tips, MessageBoxButton.OK, 347, 187);
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.Show("该纳税人识别号数据还没同步，\r\n请等待同步完成后重试！", ResStrInfo.Tips, MessageBoxButton.OK, 347, 187);
                }
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnback_Click(object sender, RoutedEventArgs e)
        {
            // Same return to the login view as after a successful reset, with no change made.
            Window window = System.Windows.Application.Current.MainWindow;
            System.Reflection.MethodInfo method = window.GetType().GetMethod("LoginTurn");
            method.Invoke(window, new object[] { "0" });
        }
    }
}

/*
 * Runs a WPF dialog that offers a product's trial, purchase and launch actions from one
 * AppServerInfoModel. The constructor shows or collapses the try, buy and open buttons from the
 * model's "1" flags. Each click handler then changes the visible panel through SwitchPanel, so
 * only one of the main, trial, trial-result, buy-address or pay panels shows at a time. A
 * successful trial or a launched payment page sets AppOpenResult to PowerChange, which the caller
 * can read after the window closes. The pay panel's buttons end the dialog through DialogResult,
 * and Window_Closed asks the main window to hide its shade.
 */
using System;
using System.Windows;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.BLL.Common
{
    /// <summary>
    /// AppOpenForm.xaml 的交互逻辑
    /// </summary>
    public partial class AppOpenForm : Window
    {
        /// <summary>
        /// BuyError has no panel of its own, so switching to it leaves every panel hidden.
        /// </summary>
        private enum AppOpenFormPanelType { Main, BuyAddr, Try, TryResult, BuyError, BuyPay }

        public AppOpenFormResult AppOpenResult { get { return _appOpenResult; } }

        /// <summary>
        /// Starts as None and is only ever changed to PowerChange, either by btnBuy_Click or by a
        /// successful trial in btnTryOK_Click.
        /// </summary>
        private AppOpenFormResult _appOpenResult = AppOpenFormResult.None;

        /// <summary>
        /// The click handlers read productId, payUrl, the display name and the trial message from
        /// this model.
        /// </summary>
        private AppServerInfoModel _srmodel;
        public AppOpenForm(AppServerInfoModel srmodel)
        {
            _srmodel = srmodel;
            InitializeComponent();
            // panelMain is not touched here, so it keeps whatever the XAML gives it, while the
            // other four panels start hidden.
            this.panelTry.Visibility = Visibility.Hidden;//试用
            this.panelTrySuccess.Visibility = Visibility.Hidden;
            this.panelBuy.Visibility = Visibility.Hidden;//选择支付地址
            this.panelPay.Visibility = Visibility.Hidden;//支付

            tbMainTip.Text = srmodel.productReminder;
            // Each flag is compared with the exact string "1", so any other value, including null,
            // collapses the button. Collapsed, unlike Hidden, also frees the button's layout
            // space.
            if (srmodel.isTry == "1")
            {
                btnTry.Visibility = Visibility.Visible;
            }
            else
            {
                btnTry.Visibility = Visibility.Collapsed;
            }

            if (srmodel.isPay == "1")
            {
                // The button caption is taken from the model's payButton text.
                btnBuy.Content = srmodel.payButton;
                btnBuy.Visibility = Visibility.Visible;
            }
            else
            {
                btnBuy.Visibility = Visibility.Collapsed;
            }

            if (srmodel.isStartSoftware == "1")
            {
                btnOpen.Visibility = Visibility.Visible;//打开
            }
            else
            {
                btnOpen.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// All five panels are hidden first and then only the requested one is shown, so two panels
        /// never show together; BuyError and unknown values leave all of them hidden.
        /// </summary>
        private void SwitchPanel(AppOpenFormPanelType panelType)
        {
            panelMain.Visibility = Visibility.Hidden;
            panelTry.Visibility = Visibility.Hidden;
            panelTrySuccess.Visibility = Visibility.Hidden;
            panelBuy.Visibility = Visibility.Hidden;
            panelPay.Visibility = Visibility.Hidden;
            switch (panelType)
            {
                case AppOpenFormPanelType.Main:
                    panelMain.Visibility = Visibility.Visible;
                    break;
                case AppOpenFormPanelType.BuyAddr:
                    panelBuy.Visibility = Visibility.Visible;
                    break;
                case AppOpenFormPanelType.Try:
                    panelTry.Visibility = Visibility.Visible;
                    break;
                case AppOpenFormPanelType.TryResult:
                    panelTrySuccess.Visibility = Visibility.Visible;
                    break;
                case AppOpenFormPanelType.BuyPay:
                    panelPay.Visibility = Visibility.Visible;
                    break;
                case AppOpenFormPanelType.BuyError:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 购买按钮点击事件
        /// </summary>
        private void btnBuy_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty payUrl stops here with a notice and leaves both the panel and
            // AppOpenResult unchanged.
            if (string.IsNullOrEmpty(_srmodel.payUrl))
            {
                MessageBoxHelper.Show("当前应用未配置支付地址，请联系服务商！", "提示", MessageBoxButton.OK);
                return;
            }
            SwitchPanel(AppOpenFormPanelType.BuyPay);
            // Process.Start with a URL string opens it through the shell's default handler, such
            // as the browser, while the dialog stays on the pay panel where the user reports the
            // outcome.
            System.Diagnostics.Process.Start(_srmodel.payUrl);
            // This is set as soon as the payment page is launched, before any payment outcome is
            // known.
            _appOpenResult = AppOpenFormResult.PowerChange;
        }

        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 返回主界面
        /// </summary>
        private void btnReturnMain(object sender, RoutedEventArgs e)
        {
            SwitchPanel(AppOpenFormPanelType.Main);
        }

        /// <summary>
        /// 试用按钮事件
        /// </summary>
        private void btnTry_Click(object sender, RoutedEventArgs e)
        {
            SwitchPanel(AppOpenFormPanelType.Try);

            tbAppName.Text = _srmodel.productShowName;
            // The trial rules are shown as HTML by assigning them to the browser control's
            // DocumentText.
            wbTryRuleMsg.DocumentText = _srmodel.productTryReminderMessage;
        }

        /// <summary>
        /// 试用确定按钮事件
        /// </summary>
        private void btnTryOK_Click(object sender, RoutedEventArgs e)
        {
            // A false result from the confirmation returns here and leaves the trial panel
            // showing.
            if (!MessageBoxHelper.Show("确定试用该应用吗？", "提示", MessageBoxButton.YesNo))
            {
                return;
            }
            // A null package means the trial call gave no answer, so the user is told and the
            // trial panel stays.
            tiripPackage tiripPkg = AppBLL.AppTry(_srmodel.productId);
            if (tiripPkg == null)
            {
                MessageBoxHelper.Show("软件试用失败，请联系服务商。", "提示", MessageBoxButton.OK);
                return;
            }

            // Only this exact return code counts as success; any other code shows the failure
            // image along with the server's returnMessage.
            if (tiripPkg.returnState.returnCode == "00000000")//试用成功
            {
                // After a successful trial, points and experience are reloaded and the main form
                // is asked to refresh. If either step throws, the handler returns before the
                // result panel is shown and AppOpenResult stays unchanged, and only a WebException
                // produces a message.
                try
                {
                    UserIntegralReturnModel integralModel = UserBLL.GetScoreRecordList();
                    // The cached login info is updated only when the score answer's type is
                    // "SUCCESS"; a null type throws into the catch below.
                    if (integralModel != null && integralModel.type.Equals("SUCCESS"))
                    {
                        UserAndSoftInfo.loginReturnInfo.PERSONALEXPERIENCE = integralModel.data.personalIntegral;
                        UserAndSoftInfo.loginReturnInfo.EXPERIENCE = integralModel.data.experience;
                    }

                    object service = ServiceManager.Instance.GetService(typeof(IMainForm));
                    if (service != null)
                    {
                        IMainForm mainForm = service as IMainForm;
                        if (mainForm != null)
                        {
                            mainForm.RefreshUserInfo();
                        }
                    }
                }
                catch (System.Net.WebException we)
                {
                    LogHelper.ErrorLog(this.GetType() + ".btnTryOK_Click", we);
                    MessageBoxHelper.Show("网络异常,请检查网络！", "提示", MessageBoxButton.OK);
                    return;
                }
                catch (Exception ig)
                {
                    LogHelper.ErrorLog(this.GetType() + ".btnTryOK_Click", ig);
                    return;
                }

                SwitchPanel(AppOpenFormPanelType.TryResult);
                // A siteoforigin pack URI resolves against the application's launch location, so
                // the image is a loose file beside the program rather than an embedded resource.
                imgTryRes.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Image//common/try_success.png"));
                tbTrySucessTitle.Text = _srmodel.productShowName + " 兑换成功";
                wbTryResMsg.DocumentText = _srmodel.productTryReminderMessage;
                _appOpenResult = AppOpenFormResult.PowerChange;
            }
            else
            {
                SwitchPanel(AppOpenFormPanelType.TryResult);
                imgTryRes.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/Image//common/try_fail.png"));
                tbTrySucessTitle.Text = _srmodel.productShowName + " 兑换失败";
                wbTryResMsg.DocumentText = tiripPkg.returnState.returnMessage;
            }
        }

        /// <summary>
        /// Finds a public HiddenMainShade method on the main window by reflection and calls it with
        /// no arguments. If that method is absent, GetMethod returns null and the resulting
        /// exception is swallowed, as is any other exception.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                Window mainWin = Application.Current.MainWindow;
                mainWin.GetType().GetMethod("HiddenMainShade").Invoke(mainWin, null);
            }
            catch (Exception)
            { }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Starts the product by its id and then closes the dialog, leaving AppOpenResult as it
            // was.
            AppOpenClose.OpenApp_Step10(_srmodel.productId);
            this.Close();
        }

        /// <summary>
        /// Asks the main form to open online service for this product, and each failure path logs
        /// the problem and shows the same notice. Setting DialogResult to false afterwards closes a
        /// window shown with ShowDialog and makes that call return false.
        /// </summary>
        private void PayFailed_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                object service = ServiceManager.Instance.GetService(typeof(IMainForm));
                if (service != null)
                {
                    IMainForm mainForm = service as IMainForm;
                    if (mainForm != null)
                    {
                        mainForm.OpenOnlineService(_srmodel.productId);
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType() + ".Buy_Click方法中：转换IMainForm接口实例的值为空！");
                        MessageBoxHelper.Show("打开客服失败！", "提示", MessageBoxButton.OK);
                    }
                }
                else
                {
                    LogHelper.WriteLog(this.GetType() + ".Buy_Click方法中：获取IMainForm接口实例的值为空！");
                    MessageBoxHelper.Show("打开客服失败！", "提示", MessageBoxButton.OK);
                }
            }
            catch (Exception err)
            {
                LogHelper.ErrorLog(this.GetType().ToString() + ".Buy_Click", err);
                MessageBoxHelper.Show("打开客服失败！", "提示", MessageBoxButton.OK);
            }
            this.DialogResult = false;
        }

        private void PaySuccess_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}

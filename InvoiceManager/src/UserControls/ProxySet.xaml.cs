/*
 * Edits the proxy settings held by the shared ProxySettingHelper instance. The constructor copies
 * the current values into the inputs. The checkbox enables or disables the inputs and writes
 * IsEnable at once. Test validates the input, disables the owner window and runs TestConnection on
 * a pool thread; its callback hides the spinner and reports the result on the UI thread. Save
 * validates the input, writes the fields to the helper and then calls SaveSetting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.Remoting.Messaging;
using DALMEVIA.VALMENO.Common.Controls;

namespace DALMEVIA.VALMENO.MainApp.UserControls
{
    /// <summary>
    /// ProxySet.xaml 的交互逻辑
    /// </summary>
    public partial class ProxySet : UserControl
    {
        BaseForm _win;
        public ProxySet(Window bf)
        {
            InitializeComponent();
            // Throws InvalidCastException if the owner window is not a BaseForm.
            _win = (BaseForm)bf;
            initSetting();
        }

        private void initSetting()
        {
            checkBoxSetProxy.IsChecked = Framework.ProxySettingHelper.Instance().IsEnable;
            tbProxyIp.Text = Framework.ProxySettingHelper.Instance().ServerAddr;
            tbProxyPort.Text = Framework.ProxySettingHelper.Instance().ServerPort;
            tbProxyUser.Text = Framework.ProxySettingHelper.Instance().UserName;
            tbProxyPsw.Password = Framework.ProxySettingHelper.Instance().Password;
        }

        private void checkBoxSetProxy_Checked(object sender, RoutedEventArgs e)
        {
            tbProxyIp.IsEnabled = true;
            tbProxyPort.IsEnabled = true;
            tbProxyUser.IsEnabled = true;
            tbProxyPsw.IsEnabled = true;
            btnProxyTest.IsEnabled = true;
            // The change reaches the shared helper immediately, before Save is pressed.
            Framework.ProxySettingHelper.Instance().IsEnable = true;

        }

        private void checkBoxSetProxy_Unchecked(object sender, RoutedEventArgs e)
        {
            tbProxyIp.IsEnabled = false;
            tbProxyPort.IsEnabled = false;
            tbProxyUser.IsEnabled = false;
            tbProxyPsw.IsEnabled = false;
            btnProxyTest.IsEnabled = false;
            Framework.ProxySettingHelper.Instance().IsEnable = false;
        }
        //测试代理
        private void btnProxyTest_Click(object sender, RoutedEventArgs e)
        {
            // After this check passes, int.Parse below cannot fail on the port text.
            if (!IsConfigValid())
            {
                return;
            }

            // Blocks repeat clicks and other input until TestConnectionCallback turns the window
            // back on.
            _win.IsEnabled = false;
            // The values are read here on the UI thread because the lambda runs on a pool thread,
            // where the controls can't be accessed.
            string saddr = tbProxyIp.Text;
            int sport= int.Parse( tbProxyPort.Text);
            string uname = tbProxyUser.Text;
            string upsw = tbProxyPsw.Password;
            ShowLoading();
            Func<bool> call = () =>
            {
                
                return Framework.ProxySettingHelper.Instance().TestConnection(saddr, sport, uname, upsw);
            };
            // Delegate BeginInvoke queues the call to the thread pool, and the callback runs on
            // that pool thread.
            call.BeginInvoke(TestConnectionCallback, null);
        }

        private void TestConnectionCallback(IAsyncResult r)
        {
            // AsyncResult hands back the original delegate so EndInvoke can fetch the bool.
            // EndInvoke rethrows any exception raised by TestConnection.
            AsyncResult result = r as AsyncResult;
            Func<bool> call = result.AsyncDelegate as Func<bool>;
            bool res = call.EndInvoke(r);
            HideLoading();
            // Marshals to the UI thread, because this callback runs on a pool thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                _win.IsEnabled = true;
                if (res)
                {
                    MessageBoxHelper.Show("连接成功", "提示");
                }
                else
                {
                    MessageBoxHelper.Show("连接失败", "提示");
                }
            }));

        }

        private void btnProxySave_Click(object sender, RoutedEventArgs e)
        {
            if (!IsConfigValid())
            {
                return;
            }
            // The port is stored as text, just as it was entered.
            Framework.ProxySettingHelper.Instance().ServerAddr = tbProxyIp.Text;
            Framework.ProxySettingHelper.Instance().ServerPort = tbProxyPort.Text;
            Framework.ProxySettingHelper.Instance().UserName = tbProxyUser.Text;
            Framework.ProxySettingHelper.Instance().Password = tbProxyPsw.Password;
            Framework.ProxySettingHelper.Instance().SaveSetting();
            MessageBoxHelper.Show("保存成功", "提示");
        }

        private bool IsConfigValid()
        {
            // Address and port must be non-empty, and the port must parse as an int. For example,
            // "8080" passes and "80a" fails.
            if (string.IsNullOrEmpty(tbProxyIp.Text) || string.IsNullOrEmpty(tbProxyPort.Text))
            {
                MessageBoxHelper.Show("请输入服务器地址和端口。", "提示");
                return false;
            }
            int sport;
            if (!int.TryParse(tbProxyPort.Text, out sport))
            {
                MessageBoxHelper.Show("请输入正确的端口。", "提示");
                return false;
            }
            return true;
        }

        private void ShowLoading()
        {
            // Dispatcher.Invoke lets this be called from any thread. It blocks until the UI thread
            // has applied the change.
            this.Dispatcher.Invoke(new Action(() =>
            {
                gridLoading.Visibility = Visibility.Visible;
            }));
        }

        private void HideLoading()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                gridLoading.Visibility = Visibility.Hidden;
            }));
        }
    }
}

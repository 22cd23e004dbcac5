/*
 * Payment dialog that opens the given pay URL through the shell and lets the user report the
 * outcome: the success and failure buttons set DialogResult to true or false, which closes the
 * window when it is shown with ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// GoToPayForm.xaml 的交互逻辑
    /// </summary>
    public partial class GoToPayForm : Window
    {
        string _payUrl = "";

        public GoToPayForm(string payurl)
        {
            _payUrl = payurl;
            InitializeComponent();

            Action action = () =>
            {
                Process.Start(_payUrl);
            };
            // BeginInvoke runs the launch on a thread-pool thread, so the constructor does not
            // wait for it.
            action.BeginInvoke(null, null);
        }

        private void GoToPayForm_ContentRendered(object sender, EventArgs e)
        {
            Process.Start(_payUrl);
        }

        private void PayFailed_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void PaySuccess_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

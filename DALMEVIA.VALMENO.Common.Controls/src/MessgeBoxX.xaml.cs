/*
 * Message dialog window with its own chrome. The constructor copies the caption into the window
 * title and header text, the message into the body, and picks which buttons show based on the
 * requested kind. Only btnok sets DialogResult to true; the cancel button and the close image just
 * close, so a modal caller gets false. Left mouse down anywhere drags the window.
 */
using System;
using System.Windows.Controls;

using System.Windows;

using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DALMEVIA.VALMENO.Common.Controls
{
    /// <summary>
    /// 消息提示框
    /// </summary>
    public partial class MessgeBoxX : Window
    {
        public MessgeBoxX(string msgInfo, string caption, MessageBoxButton btn)
        {
            InitializeComponent();
            this.Title = caption;
            lbltitle.Text = caption;
            lblmsg.Text = msgInfo;

            // Any other MessageBoxButton value, such as YesNoCancel, matches no branch and keeps
            // the visibility set in XAML.
            if (btn == MessageBoxButton.OK)
            {
                btnok1.Visibility = System.Windows.Visibility.Visible;
                // Hidden rather than Collapsed keeps the button's layout space.
                btnok.Visibility = System.Windows.Visibility.Hidden;
                btncanle.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (btn == MessageBoxButton.OKCancel)
            {
                btnok1.Visibility = System.Windows.Visibility.Hidden;
                btnok.Visibility = System.Windows.Visibility.Visible;
                btncanle.Visibility = System.Windows.Visibility.Visible;

                btnok.Content = "确定";
                btncanle.Content = "取消";
            }
            else if (btn == MessageBoxButton.YesNo)
            {
                btnok1.Visibility = System.Windows.Visibility.Hidden;
                btnok.Visibility = System.Windows.Visibility.Visible;
                btncanle.Visibility = System.Windows.Visibility.Visible;

                btnok.Content = "是";
                btncanle.Content = "否";
            }

        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so this
            // check guards it.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {

        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false.
        /// </summary>
        private void btncanle_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            this.Close();
        }

        private void btnok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult throws InvalidOperationException unless the window was opened
            // with ShowDialog.
            this.DialogResult = true;
            this.Close();

        }




    }
}

/*
 * Plain window that closes from its close image or its x button, can be dragged with the left
 * mouse button, and reports DialogResult false. The x button also hides the main window shade
 * through the public HiddenMainShade method found by reflection; the close image does not.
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
    /// BaseForm.xaml 的交互逻辑
    /// </summary>
    public partial class BaseForm : System.Windows.Window
    {
        public BaseForm()
        {
            InitializeComponent();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window mywin = (Window)((FrameworkElement)sender).TemplatedParent;
            // DragMove is called only while the left button is held down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The catch swallows the exception WPF raises when DialogResult cannot be set, for
                // example on a window that was not opened with ShowDialog.
                this.DialogResult = false;
            }
            catch (Exception)
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void x_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                Window main = Application.Current.MainWindow;
                System.Reflection.MethodInfo hideShadeMethod = main.GetType().GetMethod("HiddenMainShade");
                hideShadeMethod.Invoke(main, null);
                this.Close();
            }
            catch (Exception )
            {
            }
        }
    }
}

/*
 * Pop-up window whose view model loads its content right after construction and can, through
 * events, resize the window or show the close button. It hides itself when the mouse leaves,
 * closes when the hosted browser gets a certain message, and can be dragged with the left mouse
 * button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using DALMEVIA.VALMENO.MainApp.Lianxi.ViewModel;
namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// SelLocalAppForm.xaml 的交互逻辑
    /// </summary>
    public partial class SelLocalAppForm : Window
    {
        
        public SelLocalAppForm(string type,string appid="")
        {
            InitializeComponent();
            // Type "0" disables and hides the maximize button.
            if (type == "0")
            {
                this.sysMax.IsEnabled = false; 
                this.sysMax.Visibility = Visibility.Hidden;
            }
            this._wb.MessageHook +=webBrowser_MessageHook;
            // The view model gets the window and the browser control, and its events are wired
            // before the load command runs, so a resize or fault raised while loading still
            // reaches this window.
            var vm = new SelLocalAppFormViewModel(this, type, _wb,appid);

            vm.ChangeWinSize += vm_ChangeWinSize;
            vm.NetFaultPanel += vm_NetFaultPanel;
            this.DataContext = vm;
            //窗口打开时加载：应用列表，或服务商的在线客服/联系方式
            vm.LoadLocalAppInfoCommand.Execute(null);
        }
        void vm_NetFaultPanel()
        {
            this.sysClose.IsEnabled = true;
            // Raised by the view model to let the user close the window.
            this.sysClose.Visibility = Visibility.Visible;
        }

        //菜单被点击,改变窗口大小
        void vm_ChangeWinSize(double width, double height)
        {
            this.Width = width;
            this.Height = height;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            
        }
        IntPtr webBrowser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // When message 130 reaches the browser while the window is visible, the window closes.
            if (msg == 130 && this.IsVisible)
            {
                this.Close();    
            }
            return hwnd;
        }

        private void SelLocalAppForm_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.IsVisible)
            {
                Point p = e.GetPosition(this);
                Point left = new Point(0, 16);
                Point right = new Point(this.Width, this.Height);
                
                
                // The area that keeps the window shown starts 16 pixels below the top and ends 5
                // pixels before the right and bottom edges; for a 400 by 300 window, leaving at
                // (200, 10) hides it, while (200, 150) keeps it shown.
                if (p.X >= left.X && p.X <= right.X - 5 && p.Y >= left.Y && p.Y <= right.Y - 5)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Hidden;                    
                }

            }
        }

        private void wbo_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var mm = this.DataContext as SelLocalAppFormViewModel;
            if (mm != null)
            {
                // Leaving the browser hides the window unless the view model's online service
                // panel is showing.
                if (mm.OnlineServicePanelVisible != Visibility.Visible)
                {
                    this.Visibility = Visibility.Hidden;
                }
            }           
            
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}

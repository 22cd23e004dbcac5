/*
 * Starts the WPF client as a single instance. OnStartup first configures log4net from the
 * application's configuration. It then asks ProcessHelper for another running instance. If one
 * exists, it shows a notice, brings that instance's window forward and exits with code 1.
 * Otherwise it keeps the first command-line argument under Properties["flag"] and sets
 * MainWindow.xaml as the startup window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using log4net.Config;
using DALMEVIA.VALMENO.Framework.ClassLib;

namespace CertificateDetectionService
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            XmlConfigurator.Configure();
            Process instance = ProcessHelper.RuningInstance();         
            
            if (instance != null)
            {              
                MessageBox.Show(@"客户端程序已经运行了一个实例！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);                    
                HandleRunningInstance(instance);
                // The process exits here, before base.OnStartup and StartupUri run, so this second
                // instance never opens a window.
                Environment.Exit(1);
            }
          
            // Only the first argument is kept; any further arguments are ignored. With no
            // arguments, "flag" is never set.
            if (e.Args != null && e.Args.Count() > 0)
            {     
                    this.Properties["flag"] = e.Args[0];
                
            }           
            base.OnStartup(e);           
            this.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
 
        }

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(String lpClassName, String lpWindowName);//API函数，查找窗体  
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);//API函数，调用窗体  
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);//API函数，调用api使该窗口处于最前面  

        /// <summary>
        /// 当发现有一个实例已经运行时，则激活已运行的进程
        /// </summary>
        /// <param name="instance"></param>
        private static void HandleRunningInstance(Process instance)
        {
            IntPtr id = new IntPtr(0);
            // The window is found by its exact title, not through the process passed in, so a
            // title change breaks the activation.
            id = FindWindow(null, "证书检测服务");
            if (id != IntPtr.Zero)
            {
                // In Win32, show command 1 is SW_SHOWNORMAL, which restores a minimized or hidden
                // window before it is brought to the front.
                ShowWindowAsync(id, 1);//显示  
                SetForegroundWindow(id);//当到最前端  
            }
        }
    }
}

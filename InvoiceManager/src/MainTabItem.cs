using System;
using System.Windows;
using System.Windows.Controls;

using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;
using System.Windows.Markup;
namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// TabItem已在MainWindow.xaml中声明，主要用于查找应用加载区有哪些应用已经打开。
    /// </summary>
    class MainTabItem : TabItem, IDisposable
    {

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
        }

    }
}

/*
 * Shows one app's details in a draggable dialog. The constructor asks the main window to show its
 * shade, UpdateAppModel fills the text, icon and screenshot carousel from an AppInfoModel, and
 * closing the dialog asks the main window to hide the shade again. Both shade methods are looked
 * up by name through reflection, so the main window's type must expose public ShowMainShade and
 * HiddenMainShade methods.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppDetailForm.xaml 的交互逻辑
    /// </summary>
    public partial class AppDetailForm : Window
    {
        public AppDetailForm()
        {
            InitializeComponent();

            //显示由父窗口设置的透明色，如果不显示阴影效果，导致其功能按键失效，无法拖动
            Window MainWindow = Application.Current.MainWindow;
            // GetMethod finds only a public method named exactly ShowMainShade; if there is none,
            // method is null and the next line throws out of the constructor.
            System.Reflection.MethodInfo method = MainWindow.GetType().GetMethod("ShowMainShade");
            method.Invoke(MainWindow, null);
        }

        public void UpdateAppModel(AppInfoModel srmodel)
        {
            // A null model leaves every field at its XAML default.
            if (srmodel != null)
            {
                tbAppName.Text = srmodel.ShowName;
                // Normalises the size so it ends in exactly one M: "12.5m" becomes "12.5M" after
                // ToUpper, TrimEnd strips it to "12.5", and "M" is appended again; a null AppSize
                // throws here.
                tbSize.Text = srmodel.AppSize.ToUpper().TrimEnd('M') + "M";
                tbUpdateDate.Text = srmodel.AppVerReleaseDate;
                tbrjjscontent.Text = srmodel.Summary;
                tbgxrzcontent.Text = srmodel.AppUpdateLog;

                //由服务器端统一使用小图标，客户端同样做相应修改
                if (!String.IsNullOrEmpty(srmodel.ProductIconUrl))
                {
                    imgAppLogo.Source = AppOpenClose.GetAppLogo(srmodel.AppID, srmodel.ProductIconUrl);
                }
                else
                {
                    LogHelper.WriteLog(srmodel.AppID + "应用的图标URL为空，这里使用默认图标来显示");
                    imgAppLogo.Source = AppOpenClose.GetDefalutAppLogo();
                }
                pictureLoopCtrl1.ImageBaseUrl = srmodel.IMAGE_BASE_URL;
                pictureLoopCtrl1.ImageUrls = srmodel.AppThumbnails;
                pictureLoopCtrl1.UpdateAppImage();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                Window MainWindow = Application.Current.MainWindow;
                // Undoes the constructor's shade; unlike the constructor, a missing method or
                // failing call is only logged here, so closing still completes.
                System.Reflection.MethodInfo method = MainWindow.GetType().GetMethod("HiddenMainShade");
                method.Invoke(MainWindow, null);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(this.GetType() + ".Window_Closed", ex);
            }
        }

        private void windows_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {

                // DragMove throws unless the left button is down, hence the check above; it
                // returns once the button is released.
                this.DragMove();//拖动窗口电器按钮只有再放开才能显示它弹出的结果
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); 
        }
    }
}

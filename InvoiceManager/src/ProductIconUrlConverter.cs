/*
 * Binding converter that turns an icon URL into a logo through AppOpenClose, using the binding
 * parameter as the application name; a null or empty URL, or a value that isn't a string, logs a
 * message and returns the default logo. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.BLL.Common;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 依业务情况返回图片，
    /// 当为空图片地址时使用默认图片
    /// 
    /// </summary>
    public class ProductIconUrlConverter : IValueConverter
    {



        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            string imageFullURI = value as string;
            string appName = parameter as string;
            // A missing parameter becomes a placeholder name, which is used for the log text and
            // the logo lookup.
            appName = appName == null ? "某个" : appName;

            if (String.IsNullOrEmpty(imageFullURI))
            {
                LogHelper.WriteLog(appName + "应用的图标URL为空，这里使用默认图标来显示");
                return AppOpenClose.GetDefalutAppLogo();
            }
         
             return  AppOpenClose.GetAppLogo(appName, imageFullURI);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Resolves a product icon from a URL string. An empty or missing URL yields the default logo from
 * AppOpenClose; otherwise leading slashes are stripped, and the product description and trimmed
 * path are passed to AppOpenClose.GetAppLogo.
 */
using System;
using System.Windows.Data;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin.Resource.Convert
{
    public class ProductIconConverter : IValueConverter
    {
        /// <summary>
        /// 转换器
        /// </summary>
        /// <param name="value">图标URL</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">图标描述，一般使用产品的名称</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string logoUrl = value as string;
            string desc = parameter as string;
            // A missing or non-string parameter is replaced with a generic placeholder word, so
            // the log text and the GetAppLogo call always get a non-null description.
            desc = desc == null ? "某个" : desc;

            if (string.IsNullOrEmpty(logoUrl))
            {
                LogHelper.WriteLog(desc + "应用的图标URL为空，这里使用默认图标来显示");

                return AppOpenClose.GetDefalutAppLogo();
            }
            else
            {
                // All leading slashes are removed, for example "//img/a.png" becomes "img/a.png";
                // slashes elsewhere stay.
                string logoUrlTrim = logoUrl.TrimStart(new char[] {'/'});

                return AppOpenClose.GetAppLogo(desc, logoUrlTrim);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: writing back through this converter throws.
            throw new NotSupportedException();
        }

    }
}

/*
 * Joins the bound values into one comma-separated string and splits such a string back apart.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 把多个绑定值用逗号连成一个字符串（如 "链接,资讯ID"），点击时再按逗号拆开
    /// </summary>
    public class CommaJoinConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Join(",", values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // A value that itself contains a comma splits into extra parts: "a,b" and "c" join to
            // "a,b,c" and come back as three items.
            return ((string)value).Split(',');
        }
    }
}

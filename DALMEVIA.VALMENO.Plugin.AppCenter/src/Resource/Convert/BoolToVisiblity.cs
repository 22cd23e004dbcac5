/*
 * Turns a bool into a WPF Visibility, with the converter parameter choosing the sense: "1" shows
 * the element when the value is true, and any other non-empty string shows it when the value is
 * false. A missing or non-string parameter, or a value that is not a bool, collapses the element.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin.Resource.Convert
{
    public class BoolToVisiblity : IValueConverter
    {
     
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolInput=false;

            string parameters = string.Empty;

            Visibility outVisiblity = Visibility.Visible;

            try
            {
                // If this cast throws, parameters is never assigned and stays empty, so the
                // empty-parameter branch below also yields Collapsed.
                boolInput = (bool)value;

                parameters = parameter as string;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(GetType() + ".Convert", ex);
                outVisiblity = Visibility.Collapsed;
            }

            if(string.IsNullOrEmpty(parameters))
            {
                LogHelper.WriteLog(GetType() + ".Convert中，界面转换时传入的参数为空");
                outVisiblity = Visibility.Collapsed;
            }
            else
            {
                // Only the exact string "1" selects the direct mapping; "0", "true" or any other
                // text takes the inverted branch.
                if (parameters == "1")
                {
                    if (boolInput)
                    {
                        outVisiblity = Visibility.Visible;
                    }
                    else
                    {
                        outVisiblity = Visibility.Collapsed;
                    }
                }
                else//这里的参数为0，则官方推荐使用假，false：不推荐
                {
                    if (boolInput)
                    {
                        outVisiblity = Visibility.Collapsed;
                    }
                    else
                    {
                        outVisiblity = Visibility.Visible;
                    }
                }
            }

            return outVisiblity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding that writes back will throw.
            throw new NotSupportedException();
        }

        #endregion
    }
}

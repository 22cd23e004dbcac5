/*
 * Maps a ranking number to a solid brush for the rank badge. Ranks 1 to 4 each get their own fixed
 * ARGB color, and any other integer is logged and reuses the rank-4 color. A value that does not
 * unbox to int falls back to the rank-1 color. A new brush is created on every call, so no brush
 * instance is shared between badges.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin.Resource.Convert
{
    /// <summary>
    /// 排名编号转换成对应的RGB颜色
    /// </summary>
    public class NumberRankingToSolidColorBrush : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush convertResult;
            try
            {
                // Direct unboxing: a null, a long or a string such as "1" throws here and takes
                // the catch branch rather than the switch.
                int num = (int)value;
                // Matching on the decimal text gives the same cases as matching the int, for
                // example 3 becomes "3"; zero and negative numbers reach the default case.
                string n1 = num.ToString();
                switch (n1)
                {
                    case "1":
                        {
                            convertResult = new SolidColorBrush()
                             {
                                    Color=(Color)ColorConverter.ConvertFromString("#FFFE8647")
                             };
                            break;
                        }
                    case "2":
                        {
                            convertResult = new SolidColorBrush()
                            {
                                 Color = (Color)ColorConverter.ConvertFromString("#FFFDA446")
                            };
                            break;
                        }
                    case "3":
                        {

                            convertResult = new SolidColorBrush()
                            {
                                 Color = (Color)ColorConverter.ConvertFromString("#FFFED15E")
                            };
                            break;
                        }
                    case "4":
                        {

                            convertResult = new SolidColorBrush()
                            {
                                 Color = (Color)ColorConverter.ConvertFromString("#FF88C7FD")
                            };
                            break;
                        }
                    default:
                        {
                            // Zero, negatives and ranks 5 and above are logged on every
                            // conversion, then drawn like rank 4.
                            LogHelper.WriteLog(GetType() + ".Convert中，新序号" + n1 + "的转换颜色与序号4相同");

                            convertResult = new SolidColorBrush()
                            {
                                Color = (Color)ColorConverter.ConvertFromString("#FF88C7FD")
                            };
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(GetType() + ".Convert",ex);
                // A failed conversion is shown in the rank-1 color, so a bad binding looks like a
                // first place instead of breaking the layout.
                convertResult = new SolidColorBrush()
                {
                    Color = (Color)ColorConverter.ConvertFromString("#FFFE8647")
                };
            }
            return convertResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the brush unchanged instead of a number, so a two-way binding would push the
            // brush back to the source.
            return value;
        }

        #endregion
    }
}

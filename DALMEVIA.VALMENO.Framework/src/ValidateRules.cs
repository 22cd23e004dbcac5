using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 后台正则表达式验证
    /// </summary>
    public class ValidateRules : ValidationRule
    {
        /// <summary>
        /// 验证无效时提示信息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// A null value is treated as empty and fails validation. Any non-empty text passes
        /// with no pattern checked.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
           
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                //4、在界面绑定时，验证不通过，会由WPF控件自动创建一个验证未通过的样式锁附加给绑定控件
                //5、注意：如果不让该样式锁限制，需要配置AdornedElementPlaceholder，而且控件的位置会显示这个样式锁
                return new ValidationResult(false, ErrorMessage);    //验证不通过
            }
            else
            {
                return ValidationResult.ValidResult;
            }
        }
    }
}

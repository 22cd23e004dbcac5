using System.Windows;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class UserInfo
    {
        public string email { get; set; }
        public string realname { get; set; }
        public string position { get; set; }
        public string areaCode { get; set; }
        public string mobile { get; set; }
        public string sex { get; set; }

    }

    // 用户注册接口数据绑定
    public class UserRegModel
    {
        public string userName; // 用户名(6至20位字符, 允许大小写字母+数字+下划线)
        public string userShowName;  // 用户显示名
        public string password; // 用户密码
        public string verifyCode; // 短信验证码
        public int regType; // 注册类型(1个人, 2企业)
        // 当 regType=2 时必填, 创建用户时同时关联企业(按id)
        public string nsrsbh;  // 企业纳税人识别号
        public string orgid;  // 企业id
    }

    // 用户登录接口数据绑定
    public class UserLoginModel
    {
        public string userName; // 用户名(6至20位字符, 允许大小写字母+数字+下划线)
        public string userShowName;  // 用户显示名
        public string password; // 用户密码
        public string nsrsbh; // 关联纳税人识别号
        public string isRememberPwd; // 记住密码
        public string isAutoLogin; // 自动登录
    }
}

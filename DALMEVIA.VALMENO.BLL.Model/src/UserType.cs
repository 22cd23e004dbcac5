namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// 用户类型（UserAndSoftInfo.userType 存其数值：ZZYH.ToString() 与 ((int)Assessor).ToString() 都是该数值）
    /// </summary>
    public static class UserType
    {
        public const int ZZYH = 0;
        // 游客（"2"）：SystemSetNew 不为其读写自动登录，管理员（"1"）读写 ManagerAutoLogin
        public const int ZHYRCK = 2;
        public const int Assessor = 2;
    }
}

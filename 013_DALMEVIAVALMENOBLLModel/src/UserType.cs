namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// 用户类型（UserAndSoftInfo.userType 存其数值：ZZYH.ToString() 与 ((int)Assessor).ToString() 都是该数值）
    /// </summary>
    public static class UserType
    {
        public const int ZZYH = 0;
        public const int ZHYRCK = 1;
        public const int Assessor = 2;
    }
}

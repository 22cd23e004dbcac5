namespace DALMEVIA.VALMENO.BLL
{
    /// <summary>
    /// 用户类型
    /// </summary>
    public enum UserType
    {
        ZZYH = 0,
        ZHYRCK = 1,
        Assessor = 2
    }
}

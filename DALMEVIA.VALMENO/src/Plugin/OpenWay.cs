namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 常见问题查询页面的打开方式：menu 按关键词查询列表，button 按常见问题id显示详情
    /// </summary>
    public enum OpenWay
    {
        menu,
        button
    }
}

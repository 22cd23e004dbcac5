/*
 * Carries floating-button definitions: a response wraps a status, a message and a list of buttons,
 * and each button names its images, its title and how its URL is opened.
 */
using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class FloatingButtonRspModel
    {
        public string status { get; set; } //状态   成功：1 失败：0

        public string message { get; set; } //消息内容  

        public List<FloatingButtonModel> data { get; set; } //消息内容  
    }

    /// <summary>
    /// The Serializable attribute lets runtime serialization handle button objects; the response
    /// wrapper above does not have this attribute.
    /// </summary>
    [Serializable]
    public class FloatingButtonModel
    {
        public string floatingCode { get; set; } //浮动按钮代码

        public string floatingName { get; set; } //浮动按钮名称
        public string floatingImgUrl { get; set; } //浮动按钮图片URL
        public string floatingTitle { get; set; } //浮动按钮标题
        public string floatingSecondUrl { get; set; } //二级菜单图片url
        public string openType { get; set; } //打开方式:1：打开公共信息内容管理模块下指定栏目的二级页面；2：打开URL；3：打开长假接口返回的内容；4：浮窗显示；
        public string openUrl { get; set; } //打开方式为1时，该连接可打开指定栏目二级页面；为2时，可直接打开该URL；为4时作为浏览器插件（小窗口）的url
    }
}

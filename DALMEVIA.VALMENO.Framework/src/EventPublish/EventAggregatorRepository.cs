/*
 * Holds one shared Prism EventAggregator behind a lazily created static instance and declares the
 * event types published through it. Each event type is an empty PubSubEvent subclass whose generic
 * argument is the payload. Publishers and subscribers reach each other only when both use the
 * instance returned by GetInstance.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using DALMEVIA.VALMENO.BLL.Model;

namespace DALMEVIA.VALMENO.Framework.EventPublish
{
    /// <summary>
    /// 事件聚合器
    /// </summary>
    public class EventAggregatorRepository
    {
        /// <summary>
        /// Each repository builds its own aggregator, so an instance made directly with new does
        /// not see events published on the GetInstance one.
        /// </summary>
        public IEventAggregator eventAggregator;
        public static EventAggregatorRepository eventRepository;
        public EventAggregatorRepository()
        {
            eventAggregator = new EventAggregator();
        }
        /// <summary>
        /// 获取单例对象（单例模式）
        /// </summary>
        /// <returns></returns>
        public static EventAggregatorRepository GetInstance()
        {
            // The first call creates the shared instance; every later call returns the same one.
            if (eventRepository == null)
            {
                eventRepository = new EventAggregatorRepository();
            }
            return eventRepository;
        }
    }



    /// <summary>
    /// 弹出单个通知
    /// </summary>
    public class PublishNoticeEvent : PubSubEvent<NoticeEntity> 
    {
    
    }



    /// <summary>
    /// 发布单个通知内容
    /// </summary>
    public class PublishNoticeInfoEvent : PubSubEvent<string>
    {

    }

    /// <summary>
    /// 发布单个通知id
    /// </summary>
    public class PublishNoticeIDEvent : PubSubEvent<List<string>>
    {

    }

    /// <summary>
    /// 发布纳税人识别号和通知类型组合
    /// </summary>
    public class PublishNoticeTaxidAndType : PubSubEvent<Dictionary<int, List<NoticeEntity>>>
    {

    }

    /// <summary>
    /// 发布MainForm正在执行的通知到其它通知轮询
    /// </summary>
    public class PublishFormMainToOtherNotice : PubSubEvent<NoticeModel>
    {

    }

    /// <summary>
    /// 发布后台批量通知到MainForm
    /// </summary>
    public class PublishBackgrounNoticeToMainForm : PubSubEvent<string>
    {

    }
}

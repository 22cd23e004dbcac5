/*
 * Holds one scoring rule as a plain mutable record: who the rule applies to, a fixed score, an
 * action, a description, a computation-rule text and a creation time. Each public property simply
 * reads or writes its private backing field, with no validation or conversion, so any value
 * assigned, including null strings, is returned unchanged.
 */
using System;

namespace DALMEVIA.VALMENO.BLL.Model
{
    public class ScoreRuleConfig
    {   
        /// <summary>
        /// ID
        /// </summary>        
        private string  _id ;
        public string id
        {
            get{return _id ;}
            set{ _id = value;}
        }

        /// <summary>
        /// 规则名称
        /// </summary>        
        private string  _rule_name ;
        public string rule_name
        {
            get{return _rule_name ;}
            set{ _rule_name = value;}
        }

        /// <summary>
        /// 授予对象  COMPANY  USER
        /// </summary>        
        private string  _user_type ;
        public string user_type
        {
            get{return _user_type ;}
            set{ _user_type = value;}
        }

        /// <summary>
        /// 固定分值
        /// </summary>        
        private int  _score ;
        /// <summary>
        /// Stored as a plain int with no range check, so zero and negative values are kept as
        /// given.
        /// </summary>
        public int score
        {
            get{return _score ;}
            set{ _score = value;}
        }

        /// <summary>
        /// 动作  ADD  SUB
        /// </summary>        
        private string  _action ;
        /// <summary>
        /// Free text: nothing here restricts it to the two values named above, so any other string
        /// is accepted.
        /// </summary>
        public string action
        {
            get{return _action ;}
            set{ _action = value;}
        }

        /// <summary>
        /// 描述
        /// </summary>        
        private string  _descrition ;
        public string descrition
        {
            get{return _descrition ;}
            set{ _descrition = value;}
        }

        /// <summary>
        /// 计算规则
        /// </summary>        
        private string  _compute_rule ;
        public string compute_rule
        {
            get{return _compute_rule ;}
            set{ _compute_rule = value;}
        }

        /// <summary>
        /// 记录时间
        /// </summary>        
        private DateTime  _create_date ;
        /// <summary>
        /// DateTime is a value type, so a record whose date was never set reads back as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime create_date
        {
            get{return _create_date ;}
            set{ _create_date = value;}
        }
         

    }    
}

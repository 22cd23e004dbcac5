/*
 * Models a result whose data holds experience, personalIntegral, score rule settings and score
 * records. scoreRecordInfo reshapes two values when read: scoreValue gets a sign from scoreType,
 * and createDate is parsed when set and shown in a fixed Chinese date pattern when read.
 */
using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
  public class UserIntegralReturnModel
  {
    public string type { get; set; }
    public string message { get; set; }
    public string ERROR { get; set; }
    public dataInfo data { get; set; }
  }

  public class dataInfo
  {
    public string experience { get; set; }
    public string personalIntegral { get; set; }
    public List<scoreRuleConfigInfo> scoreRuleConfig { get; set; }
    public List<scoreRecordInfo> scoreRecord { get; set; }
  }

  public class scoreRuleConfigInfo
  {
    public string id { get; set; }
    public string ruleName { get; set; }
    public string userType { get; set; }
    public string score { get; set; }
    public string action { get; set; }
    public string descrition { get; set; }
    public string computeRule { get; set; }
    public string createDate { get; set; }
  }

  public class scoreRecordInfo
  {
    private string _scoreValue;
    private DateTime _createDate;
    public string userId { get; set; }
    public string scoreEvent { get; set; }
    public string scoreValue
    {
      get
      {
        // With a stored "5", a scoreType of "1" gives "+5" and "2" gives "-5"; any other
        // scoreType, null included, returns the stored text unchanged.
        if (scoreType == "1")
        {
          return "+" + _scoreValue;
        }
        else if (scoreType == "2")
        {
          return "-" + _scoreValue;
        }
        else
          return _scoreValue;
      }
      set
      {
        _scoreValue = value;
      }
    }
    public string scoreType { get; set; }
    public string createDate
    {
      get
      {
        return _createDate.ToString("yyyy年MM月dd日 HH:mm");
      }
      set
      {
        // DateTime.Parse throws on null or unparseable text, so a bad createDate fails here;
        // reading before any set formats DateTime's default value.
        _createDate = DateTime.Parse(value);
      }
    }
  }
}

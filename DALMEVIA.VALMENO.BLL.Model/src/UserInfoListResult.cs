/*
 * Carries SUCCESS and ERROR strings plus a list of uInfoList entries, each giving a user's mobile,
 * mail, names and ID.
 */
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.BLL.Model
{
  public class UserInfoListResult
  {
    public string SUCCESS { get; set; }
    public string ERROR { get; set; }
    public List<uInfoList> list { get; set; }
  }

  public class uInfoList
  {
    public string MOBILE { get; set; }
    public string MAIL { get; set; }
    public string USER_SHOW_NAME { get; set; }
    public string USER_NAME { get; set; }
    public string ID { get; set; }
  }
}

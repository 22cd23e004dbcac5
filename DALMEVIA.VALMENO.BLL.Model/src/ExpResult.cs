/*
 * Holds a result as SUCCESS, ERROR and experience strings.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
  public class ExpResult
  {
    public string SUCCESS { get; set; }
    public string experience { get; set; }
    public string ERROR { get; set; }
  }
}

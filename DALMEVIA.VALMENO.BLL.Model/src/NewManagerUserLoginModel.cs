/*
 * Gathers login input as strings: a password, nsrsbh and orgId identifiers, and the client
 * version, operating system, IP address and device id.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class NewManagerUserLoginModel
    {
        public string clientVersion { get; set; }
        public string password { get; set; }
        public string nsrsbh { get; set; }
        public string operatingSystem { get; set; }
        public string orgId { get; set; }
        public string ip { get; set; }
        public string deviceId { get; set; }
    }
}

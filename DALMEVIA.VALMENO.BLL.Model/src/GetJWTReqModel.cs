/*
 * Collects the fields of a token request, all as strings: identifiers for the user and the
 * organisation, a mobile number and an area code, plus client details such as version, operating
 * system, IP address, device id, screen resolution and an event type.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class GetJWTReqModel
    {
        public string nsrsbh { get; set; }
        public string userId { get; set; }
        public string userType { get; set; }
        public string mobile { get; set; }
        public string orgId { get; set; }
        public string areaCode { get; set; }
        public string clientVersion { get; set; }
        public string operatingSystem { get; set; }
        public string ip { get; set; }
        public string deviceId { get; set; }
        public string resolution { get; set; }
        public string eventType { get; set; }

    }


}

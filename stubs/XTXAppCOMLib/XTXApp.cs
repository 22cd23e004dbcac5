// Stand-in for the CA certificate COM library XTXAppCOMLib (the certificate key is a device, which can't
// be had here). Only the members that 003's CAHelper calls. XTXAppClass answers as the library does
// with no certificate key plugged in: no users, no certificate, login and verification fail.
namespace XTXAppCOMLib
{
    /// <summary>The COM interface of the CA application object.</summary>
    public interface XTXApp
    {
        bool SetUserConfig(int type, string strConfig);
        string SOF_GetUserList();
        bool SOF_Login(string strCertID, string strPassWd);
        int SOF_GetRetryCount(string strCertID);
        string SOF_ExportUserCert(string strCertID);
        string SOF_ExportExChangeUserCert(string strCertID);
        string SOF_GetCertInfo(string strCert, short type);
        string GetDeviceInfo(string strCertID, int type);
        string SOF_SignData(string strCertID, string strInData);
        bool SOF_VerifySignedData(string strCert, string strInData, string strSignValue);
    }

    /// <summary>The CA application object with no certificate key present.</summary>
    public class XTXAppClass : XTXApp
    {
        public bool SetUserConfig(int type, string strConfig) { return true; }
        public string SOF_GetUserList() { return ""; }
        public bool SOF_Login(string strCertID, string strPassWd) { return false; }
        public int SOF_GetRetryCount(string strCertID) { return 0; }
        public string SOF_ExportUserCert(string strCertID) { return ""; }
        public string SOF_ExportExChangeUserCert(string strCertID) { return ""; }
        public string SOF_GetCertInfo(string strCert, short type) { return ""; }
        public string GetDeviceInfo(string strCertID, int type) { return ""; }
        public string SOF_SignData(string strCertID, string strInData) { return ""; }
        public bool SOF_VerifySignedData(string strCert, string strInData, string strSignValue) { return false; }
    }
}

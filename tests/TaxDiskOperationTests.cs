using TaxDiskOperationLibrary;
using Xunit;

namespace Tests
{
    // 008 on a machine with no tax disk: the crypto control (stubs/Cryp_Ctl) fails every device call.
    // GetTaxDiskType / TaxDiskCheck / GetTaxDiskInfo query WMI, which Mono does not implement, so they don't run here.
    public class TaxDiskOperationTests
    {
        [Fact]
        public void WithNoDiskTheControlsErrorIsPassedThroughAndTheControlIsKept()
        {
            const string provider = "NISEC CSP V1.0";
            MessageInfo cryp = TaxDiskOperationHelper.Cryp(provider);
            Assert.NotEqual(0, cryp.code);
            Assert.NotEqual(187, cryp.code); // the control was created: not "driver not installed"
            Assert.False(string.IsNullOrEmpty(cryp.msgData));

            // Nothing was opened, so CloseDevice keeps the control and the later calls can use it.
            TaxDiskOperationHelper.CloseDevice();
            Assert.Equal(cryp.code, TaxDiskOperationHelper.DriveCheck(provider).code);
            MessageInfo pwd = TaxDiskOperationHelper.CheckPwd(provider, "88888888");
            Assert.Equal(cryp.code, pwd.code);
            Assert.Equal(cryp.msgData, pwd.msgData);
            Assert.Equal(cryp.code, TaxDiskOperationHelper.GetClientHello(provider).code);
            Assert.Equal(cryp.code, TaxDiskOperationHelper.GetClientAuth("hello", "", provider).code);
        }
    }
}

using Views;
using Xunit;

namespace LorroZo.Tests.Shell
{
    public class LicenceTests
    {
        [Fact]
        public void Refused_licence_leaves_features_off_and_activation_fails()
        {
            var status = LicenseStatus.Instance;
            status.RefreshEntitlements();
            Assert.False(status.IsLicensed);
            Assert.False(status.IsTrial);
            Assert.False(status.SideScanEnabled);
            Assert.False(status.BluetoothEnabled);
            Assert.False(status.Volumes);

            var activation = new LicenseViewModel { LicenseKey = "not-a-key" };
            Assert.False(activation.ActivateLicenseCommand.CanExecute(null));
            Assert.False(status.IsLicensed);
        }
    }
}

using System.Windows;
using SharpDX.Direct3D;

namespace Views
{
    /// <summary>
    /// The WPF application that Program runs.
    /// </summary>
    public partial class DirectXSupport : Application
    {
        /// <summary>
        /// True when the graphics adapter supports Direct3D feature level 11_0, which the shaders
        /// need; set at start-up.
        /// </summary>
        public static bool HasDirectX { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            HasDirectX = FeatureLevelChecker.IsFeatureLevelSupported(FeatureLevel.Level_11_0);
            // The licence gates read the flags a refresh sets.
            LicenseStatus.Instance.RefreshEntitlements();
            base.OnStartup(e);
        }
    }
}

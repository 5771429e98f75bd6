using System.IO;

namespace Views
{
    /// <summary>
    /// The licence gates the export dialogs check before they write a file. The chart atlas
    /// export also needs the external chart compiler at the path the settings hold.
    /// </summary>
    internal static class ExportGuard
    {
        public static bool CanExport()
        {
            return LicenseManager.GetIsActivated();
        }

        public static bool IsAT5Available()
        {
            return CanExport() && File.Exists(AppState.GetIMCLocation());
        }
    }
}

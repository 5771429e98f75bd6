/*
 * Exposes licence and add-on authorisation state from LicenseManager as bindable properties.
 * IsLicensed, IsTrial and the static Installed properties query LicenseManager on each read. BT,
 * SS and Volumes instead return cached static flags, which stay false until RefreshInstallState
 * re-reads the key file, fills them and raises change notifications so bound views update.
 */
namespace App.Imaging
{
    public sealed class ProductLicense : ChannelItemBase
    {
        /// <summary>
        /// Shared instance created when the type initialises. The constructor is public, but the
        /// flags are static, so every instance reports the same cached values.
        /// </summary>
        private static readonly ProductLicense _instance = new ProductLicense();
        private static bool volumes;
        private static bool bt;
        private static bool ss;

        static ProductLicense()
        {
        }

        public ProductLicense()
        {
        }

        public static ProductLicense Instance
        {
            get { return _instance; }
        }

        public bool BT
        {
            get { return bt; }
        }

        public bool SS
        {
            get { return ss; }
        }

        public bool Volumes
        {
            get { return volumes; }
        }

        public bool IsLicensed 
        {
            get
            {
                return LicenseManager.ValidLicense();
            }
        }

        public bool IsTrial 
        {
            get
            
            {
                return LicenseManager.IsTrial;
            }
        }

        public static bool BTInstalled 
        {
            get
            {
                return       LicenseManager.IsBTAuthorised();
            }
         }

        public static bool SSInstalled
        {
           
            get
            {
                return LicenseManager.IsSSAuthorised();
            }
        }

        public static bool VAInstalled 
        {

            get
            {
                return LicenseManager.IsVAAuthorised();
            }
        }

        public void RefreshInstallState()
        {
            // The key file is re-read first so the authorisation checks below see its current
            // contents.
            LicenseManager.ReReadKeyFile();
            // A nonzero developer level turns each feature on regardless of its own authorisation.
            bt = BTInstalled || LicenseManager.DeveloperLevel() != 0u;
            ss = SSInstalled || LicenseManager.DeveloperLevel() != 0u;
            volumes = VAInstalled || LicenseManager.DeveloperLevel() != 0u;
         
            NotifyPropertyChanged("BT");
            NotifyPropertyChanged("SS");
            NotifyPropertyChanged("Volumes");
            NotifyPropertyChanged("IsLicensed");
            NotifyPropertyChanged("IsTrial");
        }
    }
}

/*
 * Exposes licensing and feature availability for binding through a shared instance created in the
 * static constructor. IsLicensed, IsTrial and the three static Installed properties query
 * LicenseManager on every read, while HasBluetooth, HasSidescan and Volumes return cached flags
 * that only Refresh sets. Refresh must therefore be called before those three flags mean anything;
 * until then they are false.
 */
namespace App.Commands
{
    public sealed class LicenseState : ViewModelBase
    {
        /// <summary>
        /// Runs once before first use, so Instance is never null.
        /// </summary>
        static LicenseState()
        {
            instance = new LicenseState();
        }

        /// <summary>
        /// Extra instances can be created, but they share the static flags and so report the same
        /// values as Instance.
        /// </summary>
        public LicenseState()
        {
        }

        public static LicenseState Instance
        {
            get
            {
                return instance;
            }
        }

        public bool HasBluetooth
        {
            get
            {
                return bluetoothEnabled;
            }
        }

        public bool HasSidescan
        {
            get
            {
                return sidescanEnabled;
            }
        }

        public bool Volumes
        {
            get
            {
                return volumesEnabled;
            }
        }

        public bool IsLicensed
        {
            get
            {
                return LicenseManager.IsLicensed();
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
                return LicenseManager.IsRegistered();
            }
        }

        public static bool SSInstalled
        {
            get
            {
                return LicenseManager.IsActivated();
            }
        }

        public static bool VAInstalled
        {
            get
            {
                return LicenseManager.IsOffline();
            }
        }

        /// <summary>
        /// Asks LicenseManager to reload its state, recomputes the three cached flags, then raises
        /// change notifications so bound views reread them.
        /// </summary>
        public void Refresh()
        {
            LicenseManager.RefreshLicenseState();
            // A feature is enabled when its own check passes or the counter is nonzero; for
            // example, BTInstalled false with GetCounter returning 3 still enables Bluetooth.
            bluetoothEnabled = (LicenseState.BTInstalled || LicenseManager.GetCounter() != 0U);
            sidescanEnabled = (LicenseState.SSInstalled || LicenseManager.GetCounter() != 0U);
            volumesEnabled = (LicenseState.VAInstalled || LicenseManager.GetCounter() != 0U);
            this.OnPropertyChanged(StringTable.Get(-543068859));
            this.OnPropertyChanged(StringTable.Get(-543068873));
            this.OnPropertyChanged(StringTable.Get(-543068882));
            this.OnPropertyChanged(StringTable.Get(-543068891));
            this.OnPropertyChanged(StringTable.Get(-543068905));
        }

        private static readonly LicenseState instance;

        /// <summary>
        /// Static, so shared by every LicenseState instance.
        /// </summary>
        private static bool volumesEnabled;

        private static bool bluetoothEnabled;

        private static bool sidescanEnabled;
    }
}

/*
 * Holds the licensed tier and add-on flags in one shared instance, created by the static
 * constructor. DetectInstalledProducts resets the static "installed" flags and reads stored values
 * through InstallInfo. A nonzero override level replaces those reads with full-tier, volumes, BT
 * and SS grants. ApplyLicense turns the values into MiscLevel 300, 200 or 100, sets the instance
 * flags, lowers them if VerifyInstallation fails, and raises change notifications. Activation then
 * sets IsTrial and IsLicensed, and the tier properties (LitePlus, FullPlus, Free, NotFull) are
 * read from MiscLevel.
 */
namespace Views
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Holds the licensed edition and the installed add-ons
    /// </summary>
    public sealed class LicenseManager : TreeViewModelBase
    {
        /// <summary>
        /// Static, written only by ApplyLicense and read through the instance property Volumes.
        /// </summary>
        private static bool volumes;

        /// <summary>
        /// Set once by the static constructor, so Instance is ready before any static member is
        /// used.
        /// </summary>
        private static LicenseManager instance;

        /// <summary>
        /// ApplyLicense sets this to 100, 200 or 300, and the tier properties compare against it.
        /// Before ApplyLicense runs it is 0, so Free and NotFull are true and LitePlus is false.
        /// </summary>
        private static int miscLevel;

        /// <summary>
        /// IsLicensed and IsTrial are set as opposite values after the activation check in
        /// DetectInstalledProducts. If that check throws, both keep their previous values.
        /// </summary>
        private bool isLicensed;

        private bool isTrial;

        /// <summary>
        /// The static *Installed flags hold the raw stored values and ignore the override level.
        /// The instance flags BT and SS hold the values after override and verification.
        /// </summary>
        private static bool btInstalled;

        private static bool ssInstalled;

        private static bool vaInstalled;

        private static bool proInstalled;

        /// <summary>
        /// Effective BT flag, cleared by ApplyLicense when verification fails.
        /// </summary>
        private bool bt;

        private bool ss;

        private bool mapBox;

        static LicenseManager()
        {
            Instance = new LicenseManager();
        }

        public LicenseManager()
        {
        }

        public static LicenseManager Instance
        {
            get
            {
                return instance;
            }

            private set
            {
                instance = value;
            }
        }

        public static int MiscLevel
        {
            get
            {
                return miscLevel;
            }

            private set
            {
                miscLevel = value;
            }
        }

        public bool IsLicensed
        {
            get
            {
                return this.isLicensed;
            }

            set
            {
                this.isLicensed = value;
            }
        }

        public bool IsTrial
        {
            get
            {
                return this.isTrial;
            }

            set
            {
                this.isTrial = value;
            }
        }

        /// <summary>
        /// Checks the installed files against their known hashes
        /// </summary>
        /// <returns>True if the files match or cannot be read</returns>
        private static bool VerifyInstallation()
        {
            // The first file's mismatch sets false, and the second comparison uses && so it cannot
            // turn that back to true. Any exception stops the remaining checks and returns the
            // value reached so far. If the first file cannot be opened, the result is true.
            bool valid = true;
            try
            {
                // One MD5 instance hashes both files in turn.
                MD5 md5 = MD5.Create();
                using (FileStream first = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + ResourceStrings.GetString(-904178953)))
                {
                    byte[] hash = md5.ComputeHash(first);
                    // The hex text from BitConverter has one resource string removed before it is
                    // compared with a stored value.
                    valid = BitConverter.ToString(hash).Replace(ResourceStrings.GetString(-904178980), string.Empty) == ResourceStrings.GetString(-904178988);
                }

                using (FileStream second = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + ResourceStrings.GetString(-904179185)))
                {
                    byte[] hash = md5.ComputeHash(second);
                    valid = valid && BitConverter.ToString(hash).Replace(ResourceStrings.GetString(-904178980), string.Empty) == ResourceStrings.GetString(-904179094);
                }
            }
            catch (Exception)
            {
            }

            return valid;
        }

        private static void ApplyLicense(string fullValue, string plusValue, bool hasVolumes, bool hasMapBox, bool hasBT, bool hasSS)
        {
            // fullValue is tested first, so it wins when both values match: MiscLevel becomes 300.
            if (fullValue == ResourceStrings.GetString(-904179123))
            {
                MiscLevel = 300;
            }
            else if (plusValue == ResourceStrings.GetString(-904179123))
            {
                MiscLevel = 200;
            }
            else
            {
                MiscLevel = 100;
            }

            // All four flags are assigned before the check below, so the check can only lower
            // them.
            volumes = hasVolumes;
            Instance.BT = hasBT;
            Instance.MapBox = hasMapBox;
            // If verification fails, the tier drops to 100 and BT and MapBox are cleared. volumes
            // is left as assigned.
            if (!VerifyInstallation())
            {
                MiscLevel = 100;
                Instance.BT = false;
                Instance.MapBox = false;
            }

            // SS is set after the check, so a failed verification does not clear it.
            Instance.SS = hasSS;
            Instance.OnNotifyPropertyChanged(ResourceStrings.GetString(-904179112));
            Instance.OnNotifyPropertyChanged(ResourceStrings.GetString(-904179119));
            Instance.OnNotifyPropertyChanged(ResourceStrings.GetString(-904178770));
            Instance.OnNotifyPropertyChanged(ResourceStrings.GetString(-904178759));
        }

        /// <summary>
        /// The getter asks SettingsStore on every read. The setter ignores its value and only
        /// raises two notifications, so bindings re-read SimpleMode and related properties.
        /// </summary>
        public bool SimpleMode
        {
            get
            {
                return SettingsStore.IsSimpleMode();
            }

            set
            {
                this.OnNotifyPropertyChanged(ResourceStrings.GetString(-904178808));
                this.OnNotifyPropertyChanged(ResourceStrings.GetString(-904178791));
            }
        }

        public bool AdvancedMode
        {
            get
            {
                return SettingsStore.IsAdvancedMode();
            }
        }

        public static bool BTInstalled
        {
            get
            {
                return btInstalled;
            }

            set
            {
                btInstalled = value;
            }
        }

        public static bool SSInstalled
        {
            get
            {
                return ssInstalled;
            }

            set
            {
                ssInstalled = value;
            }
        }

        public static bool VAInstalled
        {
            get
            {
                return vaInstalled;
            }

            set
            {
                vaInstalled = value;
            }
        }

        public static bool PROInstalled
        {
            get
            {
                return proInstalled;
            }

            set
            {
                proInstalled = value;
            }
        }

        /// <summary>
        /// Reads the installed edition and add-ons and applies them
        /// </summary>
        public static void DetectInstalledProducts()
        {
            // The flags are cleared first so a repeated call starts from false. A read that throws
            // leaves the later flags in the same try block false.
            BTInstalled = false;
            SSInstalled = false;
            VAInstalled = false;
            PROInstalled = false;
            // Zero means the stored values decide. Any other value forces the full and plus
            // values, volumes, BT and SS on.
            int overrideLevel = InstallInfo.GetOverrideLevel();
            string fullValue = ResourceStrings.GetString(-904179123);
            string plusValue = ResourceStrings.GetString(-904179123);
            bool hasVolumes = false;
            // Each group of reads has its own try, so one failing read does not stop the later
            // groups.
            try
            {
                // PRO uses the raw stored value even when the override level is nonzero.
                PROInstalled = InstallInfo.ReadValue(ResourceStrings.GetString(-904178708)) == ResourceStrings.GetString(-904179123);
                fullValue = overrideLevel == 0 ? InstallInfo.ReadValue(ResourceStrings.GetString(-904178708)) : ResourceStrings.GetString(-904179123);
                plusValue = overrideLevel == 0 ? InstallInfo.ReadValue(ResourceStrings.GetString(-904178690)) : ResourceStrings.GetString(-904179123);
                VAInstalled = InstallInfo.ReadValue(ResourceStrings.GetString(-904178738)) == ResourceStrings.GetString(-904169359);
                hasVolumes = overrideLevel == 0 ? InstallInfo.ReadValue(ResourceStrings.GetString(-904178738)) == ResourceStrings.GetString(-904169359) : true;
            }
            catch (Exception)
            {
            }

            bool hasMapBox = false;
            try
            {
                hasMapBox = InstallInfo.ReadValue(ResourceStrings.GetString(-904178728)) == ResourceStrings.GetString(-904169359);
            }
            catch (Exception)
            {
            }

            // Starts from the override, so a failed read still grants BT when overrideLevel is
            // above 0.
            bool hasBT = overrideLevel > 0;
            try
            {
                BTInstalled = InstallInfo.ReadValue(ResourceStrings.GetString(-904178731)) == ResourceStrings.GetString(-904169359);
                hasBT = overrideLevel == 0 ? BTInstalled : true;
            }
            catch (Exception)
            {
            }

            bool hasSS = overrideLevel > 0;
            try
            {
                SSInstalled = InstallInfo.ReadValue(ResourceStrings.GetString(-904178882)) == ResourceStrings.GetString(-904169359);
                hasSS = overrideLevel == 0 ? SSInstalled : true;
            }
            catch (Exception)
            {
            }

            // Tier and add-ons are applied before the activation state, and regardless of it.
            ApplyLicense(fullValue, plusValue, hasVolumes, hasMapBox, hasBT, hasSS);
            try
            {
                bool activated = InstallInfo.IsActivated();
                if (!activated)
                {
                    Instance.IsTrial = true;
                    Instance.IsLicensed = false;
                }
                else
                {
                    Instance.IsTrial = false;
                    Instance.IsLicensed = true;
                }
            }
            catch (Exception)
            {
            }
        }

        public bool LitePlus
        {
            get
            {
                // True for tiers 200 and 300.
                return MiscLevel >= 200;
            }
        }

        public bool BT
        {
            get
            {
                return this.bt;
            }

            set
            {
                this.bt = value;
            }
        }

        public bool SS
        {
            get
            {
                return this.ss;
            }

            set
            {
                this.ss = value;
            }
        }

        public bool MapBox
        {
            get
            {
                return this.mapBox;
            }

            set
            {
                this.mapBox = value;
            }
        }

        public bool FullPlus
        {
            get
            {
                // True only for tier 300.
                return MiscLevel >= 300;
            }
        }

        public bool Free
        {
            get
            {
                // True for 100 and for the initial 0.
                return MiscLevel <= 100;
            }
        }

        public bool NotFull
        {
            get
            {
                return MiscLevel < 300;
            }
        }

        public bool Volumes
        {
            get
            {
                return volumes;
            }
        }
    }
}

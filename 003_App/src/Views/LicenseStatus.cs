using System;
using System.IO;
using System.Security.Cryptography;

namespace Views
{
    public sealed class LicenseStatus : ViewModelBase2
    {
        /// <summary>
        /// All entitlement fields are static, so every instance, and not just Instance, reports the
        /// same values.
        /// </summary>
        private static readonly LicenseStatus instance;
        private static bool volumes;
        private static bool bluetoothEnabled;

        private static bool sideScanEnabled;

        static LicenseStatus()
        {
            instance = new LicenseStatus();
        }
        public LicenseStatus()
            : base()
        {
        }
        public static LicenseStatus Instance
        {
            get
            {
                return instance;
            }
        }

        public bool BluetoothEnabled
        {
            get
            {
                return bluetoothEnabled;
            }
        }

        public bool SideScanEnabled
        {
            get
            {
                return sideScanEnabled;
            }
        }

        public bool Volumes
        {
            get
            {
                return volumes;
            }
        }

        public bool IsLicensed
        {
            get { return LicenseManager.GetIsActivated(); }
        }

        public bool IsTrial
        {
            get
            {
                return LicenseManager.IsTrial;
            }
        }

        public static bool HasBluetooth()
        {
            return LicenseManager.GetIsPremium();
        }
        public static bool HasSideScan()
        {
            return LicenseManager.GetIsLicensed();
        }
        public static bool HasVolumes()
        {
            return LicenseManager.GetIsReportingEnabled();
        }

        /// <summary>
        /// The engine status is refreshed first, so the checks below read current values.
        /// </summary>
        public void RefreshEntitlements()
        {
            LicenseManager.RefreshStatus();

            // Any nonzero trial day count, including a negative one, unlocks each feature
            // regardless of its paid flag.
            bluetoothEnabled = LicenseStatus.HasBluetooth() || (LicenseManager.GetTrialDaysLeft() != 0);

            sideScanEnabled = LicenseStatus.HasSideScan() || (LicenseManager.GetTrialDaysLeft() != 0);

            volumes = LicenseStatus.HasVolumes() || (LicenseManager.GetTrialDaysLeft() != 0);

            // Five notifications follow because the flags above are static fields that bindings
            // cannot observe on their own.
            OnPropertyChanged(StringTable.Lookup(303952309));
            OnPropertyChanged(StringTable.Lookup(303926855));
            OnPropertyChanged(StringTable.Lookup(303926876));
            OnPropertyChanged(StringTable.Lookup(303926869));
            OnPropertyChanged(StringTable.Lookup(303926887));
        }

        /// <summary>
        /// Both files must match their expected hashes. Any exception, such as a missing file,
        /// yields false.
        /// </summary>
        private static bool VerifyLibraries()
        {
            bool dllOK = true;

            try
            {
                MD5 md5 = MD5.Create();

                using (FileStream stream = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + StringTable.Lookup(303926900)))
                {
                    byte[] hash = md5.ComputeHash(stream);

                    dllOK = BitConverter.ToString(hash).Replace(StringTable.Lookup(303926813), string.Empty) == StringTable.Lookup(303926805);
                }

                using (FileStream stream = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + StringTable.Lookup(303926988)))
                {
                    byte[] hash = md5.ComputeHash(stream);

                    // The second result only counts if the first check already passed.
                    dllOK = dllOK && BitConverter.ToString(hash).Replace(StringTable.Lookup(303926813), string.Empty) == StringTable.Lookup(303927019);
                }
            }
            catch (Exception)
            {
                dllOK = false;
            }

            return dllOK;
        }
    }
}

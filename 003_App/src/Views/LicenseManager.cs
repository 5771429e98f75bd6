using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Views
{
    static class LicenseManager
    {
        static readonly LicenseClient _client;
        static readonly LicenseClient _standaloneClient;

        private static uint _trialDaysLeft;
        private static bool _isLicensed;
        private static bool _isPremium;
        private static bool _isReportingEnabled;
        private static bool _isStandardEnabled;
        private static bool _isSupported;
        private static bool _isActivated;
        private static string _licenseOwner;

        static LicenseManager()
        {
            _trialDaysLeft = 0u;
            _isLicensed = false;
            _isPremium = false;
            _isReportingEnabled = false;
            _isStandardEnabled = false;
            _isSupported = false;
            _isActivated = false;
            IsTrial = false;
            _licenseOwner = string.Empty;
            _client = new LicenseClient(StringTable.Lookup(303895424), (string)null);
            _standaloneClient = new LicenseClient(StringTable.Lookup(303895483), Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + StringTable.Lookup(303894621));
            RefreshStatus();
        }

        private static byte[] XorBytes(byte[] data, byte[] key)
        {
            var index = 0;

            var length = data.GetLength(0);
            var initialBlockLength = key.GetLength(0);

            var encrypted = new byte[length];

            for (var i = 0; i < length; i++)
            {
                encrypted[i] = (byte)(data[i] ^ key[index++]);

                if (index < initialBlockLength) continue;

                index = 0;
            }
            return encrypted;
        }

        private static bool CheckRelease()
        {
            var valid = true;

            try
            {
                var md5 = MD5.Create();

                using (var stream2 = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + "\\r45045043.s33"))
                {
                    var bytes2 = md5.ComputeHash(stream2);

                    var bytes8 = XorBytes(bytes2, Encoding.ASCII.GetBytes("kOKT<uW2vsPD^RD#ibl)r`EHsaldwian-1^S0L&X3>yQwu@8Z^$f&EI|Db^}ib"));
                    var fileGuid = BitConverter.ToString(bytes8).Replace("-", string.Empty);

                    valid = fileGuid == "0b2249e0-ac4c-4e45-92d1-02eb5ac4bfa5";
                }

                using (var stream4 = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + "\\LorroZo.LLC.dll"))
                {
                    var bytes3 = md5.ComputeHash(stream4);
                    var bytes9 = XorBytes(bytes3, Encoding.ASCII.GetBytes("this-product-is-licensed-to-LorroZo-LLC--"));

                    var coreGuid = BitConverter.ToString(bytes9).Replace("-", string.Empty);

                    valid = valid && coreGuid == "a014c1938786a17e663b41ebad53e941";
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return valid;
        }

        public static uint GetTrialDaysLeft()
        {
            return _trialDaysLeft;
        }

        private static void SetTrialDaysLeft(uint value)
        {
            _trialDaysLeft = value;
        }

        public static bool GetIsLicensed()
        {
            return _isLicensed;
        }

        private static void SetIsLicensed(bool value)
        {
            _isLicensed = value;
        }

        public static bool GetIsPremium()
        {
            return _isPremium;
        }

        private static void SetIsPremium(bool value)
        {
            _isPremium = value;
        }

        public static bool GetIsReportingEnabled()
        {
            return _isReportingEnabled;
        }

        private static void SetIsReportingEnabled(bool value)
        {
            _isReportingEnabled = value;
        }

        public static bool GetIsStandardEnabled()
        {
            return _isStandardEnabled;
        }

        private static void SetIsStandardEnabled(bool value)
        {
            _isStandardEnabled = value;
        }

        public static bool GetIsSupported()
        {
            return _isSupported;
        }

        private static void SetIsSupported(bool value)
        {
            _isSupported = value;
        }

        public static bool GetIsActivated()
        {
            return _isActivated;
        }

        private static void SetIsActivated(bool value)
        {
            _isActivated = value;
        }

        public static bool IsTrial { get; private set; }

        public static string GetLicenseOwner()
        {
            return _licenseOwner;
        }

        private static void SetLicenseOwner(string value)
        {
            _licenseOwner = value;
        }

        public static void ShowError(Exception ex)
        {
            var window = new MessageDialog()
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                DataContext = new MessageDialogViewModel()
                {
                    Title = "Error!",
                    Header = "Important",
                    Message = ex.Message,
                    ShowCancelButton = false,
                    CloseButtonText = "OK"
                }
            };

            window.ShowDialog();
        }

        public static bool CheckLicense()
        {
            var success = false;
            try
            {
                success = _client.liu();
            }
            catch (Exception)
            {
                // Ignore
            }
            
            return success;
        }

        public static bool CheckLicense(string key)
        {
            var success = false;
            try
            {
                success = _client.lik(key, LicenseEdition.Product);
            }
            catch (Exception)
            {
                success = _client.lik(key, LicenseEdition.Upgrade);
            }

            return success;
        }

        public static void RefreshLicense()
        {
            _client.lil(true);
            RefreshStatus();
        }

        public static void ReturnLicense()
        {
            _client.lih(null);
            RefreshStatus();
        }

        public static void ReturnLicense(string key)
        {
            if (CheckLicense(key))
            {
                _client.lih(null);
                RefreshStatus();
            }
        }

        public static void ActivateLicense(string key)
        {
            _client.lij(key);
            RefreshStatus();
        }

        public static void RegisterLicense(string key)
        {
            _client.lim(key, true);
        }

        public static void SetLicenseKey(string key)
        {
            _client.lii(key, null);
        }

        public static void ActivateTrialKey(string key)
        {
            try
            {
                _standaloneClient.lja(key, LicenseEdition.StandaloneProduct);
            }
            catch (MapDataException)
            {
                _standaloneClient.lja(key, LicenseEdition.StandaloneUpgrade);
            }
            RefreshStatus();
        }

        public static void RefreshStatus()
        {
            SetTrialDaysLeft(0u);
            SetIsLicensed(false);
            SetIsPremium(false);
            SetIsReportingEnabled(false);
            SetIsSupported(false);
            SetIsStandardEnabled(false);
            SetIsActivated(false);
            IsTrial = false;
            SetLicenseOwner(string.Empty);

            try
            {
                var retCode = _client.lis(30u, 14u, true, false);
                if (retCode == LicenseClient.LicenseStatus.TrialExpired || retCode == LicenseClient.LicenseStatus.TrialOverLocalMax)
                {
                    if (_client.liq())
                    {
                        retCode = _client.lis();
                    }
                }

                SetIsActivated(retCode == LicenseClient.LicenseStatus.Licensed || retCode == LicenseClient.LicenseStatus.ExistingUser || retCode == LicenseClient.LicenseStatus.NewUser);
            }
            catch (MapDataException ex)
            {
                ShowError(ex);
            }

            if (GetIsActivated())
            {
                SetIsSupported(true);
                SetLicenseOwner(_client.lip());

                try
                {
                    SetIsStandardEnabled(_client.lio("multi") == "true");
                }
                catch (Exception)
                {
                }

                try
                {
                    SetIsReportingEnabled(_client.lio("LorroZoPositions") == "true");
                }
                catch (Exception)
                {
                }

                try
                {
                    SetIsPremium(_client.lio("LorroZoVisual") == "true");
                }
                catch (Exception)
                {
                }

                try
                {
                    SetIsLicensed(_client.lio("single") == "true");
                }
                catch (Exception)
                {
                }

                SetIsActivated(GetIsActivated() && GetIsStandardEnabled());
            }

            try
            {
                SetIsActivated(GetIsActivated() && CheckRelease());
            }
            catch (Exception)
            {
            }

            if (!GetIsActivated())
            {
                var edition = LicenseEdition.StandaloneProduct;
                try
                {
                    _standaloneClient.lix(edition, null);
                    SetTrialDaysLeft(_standaloneClient.liw(edition));
                    IsTrial = true;
                }
                catch (SecondOptionItem)
                {
                }
                catch (StringKeyedDefault)
                {
                }
                catch (MapDataException)
                {
                    edition = LicenseEdition.StandaloneUpgrade;
                    try
                    {
                        _standaloneClient.lix(edition, null);
                        SetTrialDaysLeft(_standaloneClient.liw(edition));
                        IsTrial = true;
                    }
                    catch (SecondOptionItem)
                    {
                    }
                    catch (StringKeyedDefault)
                    {
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                }
            }
        }
    }
}

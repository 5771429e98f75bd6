/*
 * Backs the license screen: its properties read activation, trial and feature state from
 * LicenseManager and LicenseStatus, and its commands open the activation, upgrade, third-party
 * license and purchase windows. An upgrade code is sent to a web service, whose integer reply is
 * shown to the user, and ReactivateLicense then runs. Successful activation, successful
 * reactivation and every deactivation attempt end in RefreshLicenseProperties, which reloads
 * entitlements and raises change notifications so bound views re-read the getters. Each command
 * property builds a new RelayCommand on every read, and its can-execute test checks the current
 * license state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Views;

internal sealed class LicenseViewModel2 : ViewModelBase
{
    public LicenseViewModel2()
    { }

    /// <summary>
    /// Entering a code applies it and then runs ReactivateLicense whatever the server answered.
    /// Choosing purchase opens the page that matches target, and cancelling does nothing.
    /// </summary>
    private void ShowUpgradeDialog(UpgradeTarget target)
    {
        var upgradeViewModel = new UpgradeViewModel();
        bool? result = new UpgradeDialog
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Owner = Application.Current.MainWindow,
            DataContext = upgradeViewModel
        }.ShowDialog();
        if (result == true)
        {
            if (upgradeViewModel.ClosedWithCode)
            {
                ApplyUpgradeCode(upgradeViewModel.UpgradeCode, LicenseString.Trim());
                ReactivateLicense();
                return;
            }
            if (upgradeViewModel.ClosedWithPurchase)
            {
                if (target == UpgradeTarget.Bluetooth)
                {
                    OpenBluetoothPurchasePage();
                    return;
                }
                if (target == UpgradeTarget.VolumesAndAreas)
                {
                    OpenVolumesPurchasePage();
                    return;
                }
                if (target == UpgradeTarget.SideScan)
                {
                    OpenSideScanPurchasePage();
                }
            }
        }
    }

    private UpgradeResult ApplyUpgradeCode(string upgradeCode, string licenseKey)
    {
        // The upgrade code and the trimmed license text are formatted into the request URL, and
        // the whole reply body is parsed as one integer.
        var request = (HttpWebRequest)WebRequest.Create(string.Format(StringTable.Lookup(303860981), upgradeCode, licenseKey));
        var result = UpgradeResult.UnknownError;
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                int code = int.Parse(new StreamReader(stream).ReadToEnd());
                result = (UpgradeResult)code;
                // Replies up to 8 are read as a bit set of upgraded features. For example 3 sets
                // bits 1 and 2, so two feature names are listed and the extra text for more than
                // one feature is added. Larger replies are error codes, formatted from the enum
                // value.
                if (code <= 8)
                {
                    var upgraded = new List<string>();
                    if ((code & 1) > 0)
                        upgraded.Add(StringTable.Lookup(303955475));
                    if ((code & 4) > 0)
                        upgraded.Add(StringTable.Lookup(303861056));
                    if ((code & 2) > 0)
                        upgraded.Add(StringTable.Lookup(303861098));
                    if ((code & 8) > 0)
                        upgraded.Add(StringTable.Lookup(303861106));
                    // The names are joined with a separator from the string table, and a trailing
                    // comma is trimmed before the fixed wording is appended.
                    string message = string.Join(StringTable.Lookup(303939802), upgraded).TrimEnd(',')
                        + StringTable.Lookup(303861017)
                        + (upgraded.Count > 1 ? StringTable.Lookup(303926342) : string.Empty)
                        + StringTable.Lookup(303861035);
                    MessageBoxHelper.ShowMessage(StringTable.Lookup(303861049), StringTable.Lookup(303861187), message + StringTable.Lookup(303861219), null, false);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(StringTable.Lookup(303861159), StringTable.Lookup(303860296), string.Format(StringTable.Lookup(303860322), result), null, false);
                }
            }
        }
        catch (Exception)
        { }
        // Every exception from the request, the parse or the message box is swallowed, so the
        // result is UnknownError or whatever value was parsed before the failure.
        return result;
    }

    public bool IsLicensed
    {
        get { return LicenseManager.GetIsActivated(); }
    }

    public bool IsTrial
    {
        // Any state without activation counts as trial.
        get { return !IsLicensed; }
    }

    public string VersionString
    {
        get { return string.Format(StringTable.Lookup(303860358), Assembly.GetEntryAssembly().GetName().Version); }
    }

    public ICommand UpgradeToVACommand
    {
        get
        {
            // Can execute only while the volumes feature is missing.
            return new RelayCommand(a => ShowUpgradeDialog(UpgradeTarget.VolumesAndAreas), a => !LicenseStatus.HasVolumes());
        }
    }

    private void OpenVolumesPurchasePage()
    {
        // The notice dialog blocks first, and then the browser opens the volumes page with
        // LicenseString appended.
        ShowPurchaseInfo();
        Process.Start(StringTable.Lookup(303860564) + LicenseString);
    }

    public string InstallVA
    {
        get
        {
            // The first string is returned only when the feature is present and the license is
            // active; InstallBT and InstallSS follow the same rule.
            if (LicenseStatus.HasVolumes() && LicenseStatus.Instance.IsLicensed)
                return StringTable.Lookup(303860518);
            return StringTable.Lookup(303860534);
        }
    }

    private bool ShowPurchaseInfo()
    {
        // A modal notice shown before each feature purchase page; the dialog result is read
        // through Value.
        return new MessageDialog
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            DataContext = new MessageDialogViewModel
            {
                Title = StringTable.Lookup(303860672),
                Header = StringTable.Lookup(303860716),
                Message = StringTable.Lookup(303860622),
                CloseButtonText = StringTable.Lookup(303859959),
                ShowCancelButton = false
            }
        }.ShowDialog().Value;
    }

    public ICommand UpgradeToBTCommand
    {
        get
        {
            return new RelayCommand(a => ShowUpgradeDialog(UpgradeTarget.Bluetooth), a => !LicenseStatus.HasBluetooth());
        }
    }

    private void OpenBluetoothPurchasePage()
    {
        ShowPurchaseInfo();
        Process.Start(StringTable.Lookup(303859841) + LicenseString);
    }

    public string InstallBT
    {
        get
        {
            if (LicenseStatus.HasBluetooth() && LicenseStatus.Instance.IsLicensed)
                return StringTable.Lookup(303860518);
            return StringTable.Lookup(303860534);
        }
    }

    public ICommand UpgradeToSSCommand
    {
        get
        {
            // Unlike the other upgrade commands, this one also requires an active license.
            return new RelayCommand(a => ShowUpgradeDialog(UpgradeTarget.SideScan), a => !LicenseStatus.HasSideScan() && LicenseStatus.Instance.IsLicensed);
        }
    }

    private void OpenSideScanPurchasePage()
    {
        ShowPurchaseInfo();
        Process.Start(StringTable.Lookup(303860055) + LicenseString);
    }

    public string InstallSS
    {
        get
        {
            if (LicenseStatus.HasSideScan() && LicenseStatus.Instance.IsLicensed)
                return StringTable.Lookup(303860518);
            return StringTable.Lookup(303860534);
        }
    }

    public string LicenseString
    {
        get
        {
            // Holds the owner text when activated and a fixed string otherwise. It is both
            // displayed and appended to the purchase URLs.
            if (!LicenseManager.GetIsActivated())
                return StringTable.Lookup(303860006);
            return LicenseManager.GetLicenseOwner();
        }
    }

    public ICommand CopyLicenseKey
    {
        get
        {
            return new RelayCommand(a => CopyLicenseToClipboard(), a => LicenseManager.GetIsActivated());
        }
    }

    private void CopyLicenseToClipboard()
    {
        // Activation is checked again here, and clipboard failures are ignored, since SetText
        // throws when another process holds the clipboard.
        if (LicenseManager.GetIsActivated())
        {
            try
            {
                Clipboard.SetText(LicenseString);
            }
            catch (Exception)
            { }
        }
    }

    public ICommand ThirdPartyLicenses
    {
        get
        {
            return new RelayCommand(a => ShowThirdPartyLicenses());
        }
    }

    private void ShowThirdPartyLicenses()
    {
        new ThirdPartyLicensesDialog
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current.MainWindow
        }.ShowDialog();
    }

    public ICommand BuyLorroZoCommand
    {
        // The method group is passed, so OpenPurchasePage receives the command parameter and does
        // not use it.
        get { return new RelayCommand(OpenPurchasePage); }
    }

    public ICommand ActivateLicenseCommand
    {
        get { return new RelayCommand(a => ShowActivationDialog()); }
    }

    public ICommand DeactivateLicenseCommand
    {
        get { return new RelayCommand(DeactivateLicense, a => LicenseManager.GetIsActivated()); }
    }

    private void RefreshLicenseProperties()
    {
        // Entitlements are reloaded first, so the getters behind the seven notified names return
        // current values when the view re-reads them.
        LicenseStatus.Instance.RefreshEntitlements();
        OnPropertyChanged(StringTable.Lookup(303926887));
        OnPropertyChanged(StringTable.Lookup(303926869));
        OnPropertyChanged(StringTable.Lookup(303860170));
        OnPropertyChanged(StringTable.Lookup(303860190));
        OnPropertyChanged(StringTable.Lookup(303860201));
        OnPropertyChanged(StringTable.Lookup(303860217));
        OnPropertyChanged(StringTable.Lookup(303860105));
    }

    private void ReactivateLicense()
    {
        bool returned = false;
        // Tries ReturnLicense up to five times and sleeps 150 ms after each failure on the calling
        // thread, so five failures block for 750 ms.
        for (int attempt = 0; attempt < 5; attempt++)
        {
            try
            {
                LicenseManager.ReturnLicense();
                returned = true;
                break;
            }
            catch (Exception)
            {
                Thread.Sleep(150);
            }
        }
        // After all attempts fail, only an error dialog is shown, and the properties are not
        // refreshed.
        if (!returned)
        {
            new MessageDialog
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Owner = Application.Current.MainWindow,
                DataContext = new MessageDialogViewModel
                {
                    Title = StringTable.Lookup(303860121),
                    Header = StringTable.Lookup(303860121),
                    Message = StringTable.Lookup(303860135),
                    CloseButtonText = StringTable.Lookup(303954214)
                }
            }.ShowDialog();
            return;
        }
        RefreshLicenseProperties();
    }

    public ICommand ReactivateLicenseCommand
    {
        get
        {
            return new RelayCommand(a => ReactivateLicense(), a => LicenseManager.GetIsActivated());
        }
    }

    public uint DaysLeft
    {
        get { return LicenseManager.GetTrialDaysLeft(); }
    }

    public string BuyText
    {
        get
        {
            // The button label depends only on GetIsSupported.
            if (!LicenseManager.GetIsSupported())
                return StringTable.Lookup(303859235);
            return StringTable.Lookup(303859252);
        }
    }

    private void ShowActivationDialog()
    {
        var licenseViewModel = new LicenseViewModel();
        bool? result = new LicenseDialog
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current.MainWindow,
            DataContext = licenseViewModel
        }.ShowDialog();
        // Properties are refreshed only when the activation dialog closes with true.
        if (result == true)
        {
            RefreshLicenseProperties();
        }
    }

    private void OpenPurchasePage(object parameter)
    {
        // When supported, the URL carries the license owner and the notice dialog is shown first;
        // otherwise a fixed URL opens directly.
        string url = LicenseManager.GetIsSupported()
            ? StringTable.Lookup(303859445) + LicenseManager.GetLicenseOwner()
            : StringTable.Lookup(303859416);
        if (LicenseManager.GetIsSupported())
        {
            ShowPurchaseInfo();
        }
        Process.Start(url);
    }

    private void DeactivateLicense(object parameter)
    {
        bool deactivated = false;
        // Retries RefreshLicense up to five times with 150 ms pauses, the same pattern as
        // ReactivateLicense.
        for (int attempt = 0; attempt < 5; attempt++)
        {
            try
            {
                LicenseManager.RefreshLicense();
                deactivated = true;
                break;
            }
            catch (Exception)
            {
                Thread.Sleep(150);
            }
        }
        // When all attempts fail, the user may confirm and choose a file path, which is passed to
        // RegisterLicense; errors from that call are reported, not thrown.
        if (!deactivated)
        {
            bool? result = new MessageDialog
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                DataContext = new MessageDialogViewModel
                {
                    Title = StringTable.Lookup(303859523),
                    Header = StringTable.Lookup(303859523),
                    Message = StringTable.Lookup(303859561),
                    CloseButtonText = StringTable.Lookup(303858702),
                    ShowCancelButton = true
                }
            }.ShowDialog();
            if (result == true)
            {
                var saveDialog = new SaveFileDialog
                {
                    Title = StringTable.Lookup(303858719),
                    Filter = StringTable.Lookup(303858880),
                    FileName = StringTable.Lookup(303858934)
                };
                result = saveDialog.ShowDialog();
                if (result == true)
                {
                    try
                    {
                        LicenseManager.RegisterLicense(saveDialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        ExceptionReporter.ReportException(ex);
                    }
                }
            }
        }
        // Runs on every path, including cancellation and failure.
        RefreshLicenseProperties();
    }

    /// <summary>
    /// Chooses which purchase page ShowUpgradeDialog opens.
    /// </summary>
    private enum UpgradeTarget
    {
        Bluetooth = 0,
        VolumesAndAreas = 1,
        SideScan = 2,
    }

    /// <summary>
    /// Values 1 to 8 are bit flags that a reply can combine, such as 3 for two upgrades, which has
    /// no named member. Values of 100 and above are single error codes.
    /// </summary>
    private enum UpgradeResult : int
    {
        BottomCompositionUpgraded = 1,
        VolumesAndAreasUpgraded = 2,
        SidescanUpgraded = 4,
        VersionTwoUpgraded = 8,
        DatabaseConnectionError = 100,
        ActivationCodeNotFound = 200,
        MultipleActivationCodesFound = 300,
        ActivationCodeAlreadyUsed = 400,
        BottomCompositionUpgradeFailed = 500,
        VolumesAndAreasUpgradeFailed = 600,
        LorroZoKeyNotFound = 700,
        DatabaseUpdateError = 800,
        LorroZoKeyNotPRO = 900,
        UnknownError = 1000,
    }
}

/*
 * Backs a license dialog. The constructor fills the key with the stored owner and records whether
 * a license currently checks out, and that flag enables the request-file, response-file and online
 * activation commands. Typing a key re-runs the check, and a non-empty trial key enables trial
 * extension. Each action passes its work to LicenseManager, then closes the dialog or applies
 * changes, and sends failures to the exception reporter or to LicenseManager.ShowError.
 */
using System;
using System.Windows;
using Views;

public sealed class LicenseViewModel : ViewModelBase
{
	private bool isLicenseValid;

	private bool hasTrialKey;

	private string licenseKey = string.Empty;

	private string trialKey = string.Empty;

	public LicenseViewModel()
	{
		if (!string.IsNullOrEmpty(LicenseManager.GetLicenseOwner()))
		{
			licenseKey = LicenseManager.GetLicenseOwner();
		}
		isLicenseValid = LicenseManager.CheckLicense();
	}

	public string LicenseKey
	{
		get
		{
			return licenseKey;
		}
		set
		{
			licenseKey = value;
			ValidateLicenseKey();
		}
	}

	private void ValidateLicenseKey()
	{
		try
		{
			// If CheckLicense throws, isLicenseValid keeps its previous value, so the commands
			// stay enabled or disabled as they were.
			isLicenseValid = LicenseManager.CheckLicense(licenseKey);
		}
		catch (Exception ex)
		{
			ExceptionReporter.ReportException(ex);
		}
	}

	/// <summary>
	/// A new RelayCommand is built on every read, and its enablement reads isLicenseValid when it
	/// is queried.
	/// </summary>
	public RelayCommand WriteFileRequestCommand => new RelayCommand((object parameter) => WriteRequestFile(), (object parameter) => isLicenseValid);

	private void WriteRequestFile()
	{
		Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
		{
			FileName = StringTable.Lookup(303865927),
			Title = StringTable.Lookup(303865955),
			Filter = StringTable.Lookup(303865902)
		};
		bool? flag = dialog.ShowDialog();
		// Cancel (false) and a dialog closed with no result (null) both return without writing
		// anything.
		if (!(flag.GetValueOrDefault() && flag.HasValue))
		{
			return;
		}
		try
		{
			// The confirmation message and CloseDialog run only if SetLicenseKey does not throw.
			LicenseManager.SetLicenseKey(dialog.FileName);
			new MessageDialog
			{
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				DataContext = new MessageDialogViewModel
				{
					Title = StringTable.Lookup(303865910),
					Header = StringTable.Lookup(303865910),
					Message = StringTable.Lookup(303866069),
					ShowCancelButton = false,
					CloseButtonText = StringTable.Lookup(303954214)
				}
			}.ShowDialog();
			CloseDialog();
		}
		catch (Exception ex)
		{
			ExceptionReporter.ReportException(ex);
		}
	}

	public RelayCommand ReadFileResponseCommand => new RelayCommand((object parameter) => ReadResponseFile(), (object parameter) => isLicenseValid);

	private void ReadResponseFile()
	{
		Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
		{
			Title = StringTable.Lookup(303866320),
			Filter = StringTable.Lookup(303865902),
			CheckFileExists = true
		};
		bool? flag = dialog.ShowDialog();
		if (!(flag.GetValueOrDefault() && flag.HasValue))
		{
			return;
		}
		try
		{
			LicenseManager.ActivateLicense(dialog.FileName);
			// Success is judged afterwards by whether the standard feature is enabled, not by the
			// activation call returning.
			if (!LicenseManager.GetIsStandardEnabled())
			{
				ShowActivationFailed();
			}
			else
			{
				ApplyChanges();
			}
		}
		catch (Exception ex)
		{
			ExceptionReporter.ReportException(ex);
		}
	}

	private void ShowActivationFailed()
	{
		new MessageDialog
		{
			WindowStartupLocation = WindowStartupLocation.CenterScreen,
			DataContext = new MessageDialogViewModel
			{
				Title = StringTable.Lookup(303861106),
				Header = StringTable.Lookup(303866250),
				Message = StringTable.Lookup(303866302),
				ShowCancelButton = false,
				CloseButtonText = StringTable.Lookup(303954214)
			}
		}.ShowDialog();
		CloseDialog();
	}

	public RelayCommand ActivateLicenseCommand => new RelayCommand((object parameter) => ActivateOnline(), (object parameter) => isLicenseValid);

	private void ActivateOnline()
	{
		try
		{
			LicenseManager.ReturnLicense();
			if (!LicenseManager.GetIsStandardEnabled())
			{
				ShowActivationFailed();
			}
			else
			{
				ApplyChanges();
			}
		}
		catch (Exception ex)
		{
			// Unlike the file commands, this path shows its failures through
			// LicenseManager.ShowError instead of the exception reporter.
			LicenseManager.ShowError(ex);
		}
	}

	public string TrialKey
	{
		get
		{
			return trialKey;
		}
		set
		{
			trialKey = value;
			// Clearing the trial key disables the extend-trial command.
			hasTrialKey = !string.IsNullOrEmpty(trialKey);
		}
	}

	public RelayCommand ExtendTrialCommand => new RelayCommand((object parameter) => ExtendTrial(), (object parameter) => hasTrialKey);

	private void ExtendTrial()
	{
		try
		{
			LicenseManager.ActivateTrialKey(trialKey);
			ApplyChanges();
		}
		catch (Exception ex)
		{
			LicenseManager.ShowError(ex);
		}
	}
}

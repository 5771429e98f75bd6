/// <summary>
/// Backs an upgrade dialog that ends either by purchase or by entering a code, and records which
/// through two flags for the caller to read after ApplyChanges. The code is stored in upper case
/// and must be non-empty to enable the code command.
/// </summary>
internal sealed class UpgradeViewModel : ViewModelBase
{
	private bool closedWithCode;

	private bool closedWithPurchase;

	private string upgradeCode = string.Empty;

	public UpgradeViewModel()
	{
		ClosedWithCode = false;
		ClosedWithPurchase = false;
	}

	public bool ClosedWithCode
	{
		get
		{
			return closedWithCode;
		}
		set
		{
			closedWithCode = value;
		}
	}

	public bool ClosedWithPurchase
	{
		get
		{
			return closedWithPurchase;
		}
		set
		{
			closedWithPurchase = value;
		}
	}

	public RelayCommand PurchaseUpgrade => new RelayCommand((object parameter) => Purchase(), (object parameter) => CanPurchase());

	private bool CanPurchase()
	{
		return true;
	}

	private void Purchase()
	{
		ClosedWithPurchase = true;
		ApplyChanges();
	}

	public RelayCommand UpgradeWithCode => new RelayCommand((object parameter) => ApplyUpgradeCode(), (object parameter) => CanUpgradeWithCode());

	private bool CanUpgradeWithCode()
	{
		return UpgradeCode.Length > 0;
	}

	private void ApplyUpgradeCode()
	{
		ClosedWithCode = true;
		ApplyChanges();
	}

	public string UpgradeCode
	{
		get
		{
			return upgradeCode;
		}
		set
		{
			if (value != string.Empty)
			{
				// Entering "ab12" stores "AB12", using the current culture's casing rules.
				upgradeCode = value.ToUpper();
			}
			else
			{
				upgradeCode = value;
			}
			OnPropertyChanged(StringTable.Lookup(303856887));
		}
	}
}

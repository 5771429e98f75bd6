using System;
using System.Windows;
using LorroZo;
using LorroZo.Models;
using Views;

public abstract class WaypointAssetViewModel : ViewModelBase2 {
	protected NotifyingCollection<AssetBase> assets;
	private WaypointAssetTabHeader tabHeader;
	protected Waypoint waypoint;
	private AssetBase selectedAsset;
	public WaypointAssetViewModel (Waypoint waypoint, NotifyingCollection<AssetBase> assets)
	{
		this.waypoint = waypoint;
		this.assets = assets;
	}
	protected abstract void CreateNewAsset ();
	public NotifyingCollection<AssetBase> AssetCollection {
		get {
			return this.assets;
		}
	}
	public WaypointAssetTabHeader TabHeader {
		get {
			if (tabHeader == null) {
				tabHeader = new WaypointAssetTabHeader ();
				tabHeader.DataContext = this;
			}
			return tabHeader;
		}
	}
	public bool AssetSelected {
		get {
			return SelectedAsset != null;
		}
	}
	public DateTime SelectedAssetTime {
		get {
			return DepthUnitConverter.ToDisplayTime(SelectedAsset.Time, waypoint.WaypointCollection.TimeZone);
		}
		set {
			// In local display mode the entered value is treated as waypoint-local time and
			// converted to UTC; otherwise it is stored as given.
			DateTimeOffset time = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc (value, waypoint.WaypointCollection.TimeZone) : value;
			SelectedAsset.Time = time;
			OnPropertyChanged (StringTable.Lookup (303851967));
		}
	}
	public AssetBase SelectedAsset {
		get {
			// Reading SelectedAsset with nothing selected picks the first asset as a side effect,
			// so AssetSelected is true whenever the collection has items.
			if (selectedAsset == null && assets != null && assets.Count > 0) {
				this.selectedAsset = assets [0];
			}
			return this.selectedAsset;
		}
		set {
			this.selectedAsset = value;
			base.OnPropertyChanged (StringTable.Lookup (303901391));
			base.OnPropertyChanged (StringTable.Lookup (303851967));
			base.OnPropertyChanged (StringTable.Lookup (303851079));
		}
	}
	private void SelectAssetNumber (int assetNumber)
	{
		// Asset numbers count from 1. A value out of range, including the 0 for "not found", is
		// ignored.
		if (assetNumber <= NumberOfAssets && assetNumber > 0) {
			SelectedAsset = assets [assetNumber - 1];
		}
	}
	public RelayCommand PreviousAsset {
		// Each read builds a new command, so bindings do not share command state.
		get {
			return new RelayCommand (new Action<object> (this.OnPreviousAsset), new Predicate<object> (this.CanExecutePreviousAsset));
		}
	}
	public RelayCommand NextAsset {
		get {
			return new RelayCommand (new Action<object> (this.OnNextAsset), new Predicate<object> (this.CanExecuteNextAsset));
		}
	}
	public RelayCommand NewAsset {
		get {
			return new RelayCommand (new Action<object> (this.OnNewAsset));
		}
	}
	private void DeleteSelectedAsset ()
	{
		AssetCollection.Remove (SelectedAsset);
		// Clearing the selection after removal makes the next read fall back to the first
		// remaining asset, if there is one.
		SelectedAsset = null;
	}
	private bool CanDeleteAsset ()
	{
		return SelectedAsset != null;
	}
	public RelayCommand DeleteWaypointAsset {
		get {
			return new RelayCommand (new Action<object> (this.OnDeleteAsset), new Predicate<object> (this.CanExecuteDeleteAsset));
		}
	}
	public int NumberOfAssets {
		get {
			if (assets != null) {
				return assets.Count;
			}
			return 0;
		}
	}
	public int SelectedAssetNumber {
		get {
			if (assets != null) {
				for (int i = 0; i < assets.Count; i++) {
					if (assets [i] == SelectedAsset) {
						return i + 1;
					}
				}
			}
			return 0;
		}
	}
	private bool CanSelectPrevious ()
	{
		return SelectedAssetNumber > 1;
	}
	private bool CanSelectNext ()
	{
		return SelectedAssetNumber < NumberOfAssets;
	}
	private void SelectPrevious ()
	{
		SelectAssetNumber (SelectedAssetNumber - 1);
	}
	private void SelectNext ()
	{
		SelectAssetNumber (SelectedAssetNumber + 1);
	}
	private void OnPreviousAsset ( object sender)
	{
		SelectPrevious ();
	}
	private bool CanExecutePreviousAsset ( object parameter)
	{
		return CanSelectPrevious ();
	}
	private void OnNextAsset ( object sender)
	{
		SelectNext ();
	}
	private bool CanExecuteNextAsset ( object parameter)
	{
		return CanSelectNext ();
	}
	private void OnNewAsset ( object sender)
	{
		CreateNewAsset ();
	}
	private void OnDeleteAsset ( object parameter)
	{
		DeleteSelectedAsset ();
	}
	private bool CanExecuteDeleteAsset ( object parameter)
	{
		return CanDeleteAsset ();
	}
}

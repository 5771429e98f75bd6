/*
 * Edits a waypoint through a dialog, working on a clone so the original stays unchanged until the
 * changes are applied. The constructor clones the waypoint and watches the clone's note and image
 * collections. It records added, removed and edited assets in three lists. ApplyChanges replays
 * those lists onto the original, copies its position, name, symbol and time back, and runs an
 * update action. Delete instead removes the original through the undo manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using LorroZo;
using LorroZo.Models;
using Views;

public class WaypointEditor : ViewModelBase
{
	/// <summary>
	/// The waypoint being edited. It is changed only in ApplyChanges.
	/// </summary>
	private Waypoint waypoint;
	/// <summary>
	/// The clone that all bindings read and write.
	/// </summary>
	private Waypoint wpt_copy;
	private List<WaypointAssetViewModel> _assets = null;
	private bool _ShowFullEdit;
	private string _title;
	private bool _ShowDelete;
	private WaypointEditor.SymbolChoice _symbol_colour;
	private List<SymbolChoice> symbols;
	private List<AssetBase> _added_assets = new List<AssetBase>();
	private List<AssetBase> _removed_assets = new List<AssetBase>();
	/// <summary>
	/// Holds assets whose properties changed. ApplyChanges copies their edits onto the original's
	/// matching items.
	/// </summary>
	private List<AssetBase> _assets_to_delete = new List<AssetBase>();

	public WaypointEditor(Waypoint wpt)
	{
		Title = "New Waypoint";
		// The original must be stored and the clone set before WaypointAssets is read in the loop
		// below, because that getter builds its tabs from the clone.
		SetOriginalWaypoint(wpt);
		SetEditedWaypoint(wpt.Clone() as Waypoint);
		foreach(WaypointAssetViewModel asset in WaypointAssets)
		{
			asset.AssetCollection.CollectionChanged += OnAssetCollectionChanged;

			// Any property change on an asset queues it for an update, and each asset is queued at
			// most once.
			asset.AssetCollection.ItemPropertyChanged += (s, e) =>
			{
				if (!_assets_to_delete.Contains(e.GetValue() as AssetBase))
				{
					_assets_to_delete.Add(e.GetValue() as AssetBase);
				}
			};
		}

		ShowDeleteButton = true;
	}

	protected Waypoint GetEditedWaypoint() 
	{
		return wpt_copy;
	}

	protected void SetEditedWaypoint(Waypoint wpt)
	{
		wpt_copy = wpt;
	}

	Waypoint GetOriginalWaypoint() 
	{
		return waypoint;
	}
	void SetOriginalWaypoint(Waypoint wpt)
	{
		waypoint = wpt;
	}

	/// <summary>
	/// Example: adding note A puts it in _added_assets, and removing it again takes it back out, so
	/// nothing is applied. Removing an item the clone had from the start puts it in
	/// _removed_assets.
	/// </summary>
	private void OnAssetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (e.NewItems != null)
		{
			foreach (AssetBase item in e.NewItems)
			{
				_added_assets.Add(item);
			}
		}

		if (e.OldItems != null)
		{
			foreach (AssetBase item in e.OldItems)
			{
				if (_added_assets.Contains(item))
				{
					_added_assets.Remove(item);
				}
				else
				{
					_removed_assets.Add(item);
				}
			}
		}
	}

	protected override void ApplyChanges()
	{
		// The collection moves only when the chosen collection differs by reference and is not
		// null.
		if (!ReferenceEquals(GetEditedWaypoint().WaypointCollection, GetOriginalWaypoint().WaypointCollection))
		{
			if(GetEditedWaypoint().WaypointCollection != null)
			{
				// These actions run through their execute delegate at once, not through the undo
				// manager used by Delete.
				new AssignCollectionAction(GetEditedWaypoint().WaypointCollection, GetOriginalWaypoint()).getExecute()();
			}
		}

		foreach(AssetBase asset in _added_assets)
		{
			// Each asset added on the clone is attached to the original as is.
			new WaypointAttachmentAction(GetOriginalWaypoint(), asset).getExecute()();
		}

		// Removed items belong to the clone, so the matching asset on the original is found by Id.
		// Types other than SonarNote and PhotoItem find no match and are ignored.
		foreach(var i in _removed_assets)
		{
			AssetBase match = null;
			if (i is SonarNote)
			{
				match = GetOriginalWaypoint().Notes.FirstOrDefault<AssetBase>(x => x.Id == i.Id);
			}
			else if (i is PhotoItem)
			{
				match = GetOriginalWaypoint().Images.FirstOrDefault<AssetBase>(x => x.Id == i.Id);
			}
			if (match != null)
			{
				new WaypointItemAction(GetOriginalWaypoint(), match).getExecute()();
			}
		}

		// Edited items belong to the clone too: the original's item with the same Id takes the
		// edit and is stored.
		foreach(var i in _assets_to_delete)
		{
			if (i is SonarNote edited && GetOriginalWaypoint().Notes.FirstOrDefault(x => x.Id == i.Id) is SonarNote note)
			{
				note.Note = edited.Note;
				note.Time = edited.Time;
				new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateNote(note);
			}
			else if (i is PhotoItem && GetOriginalWaypoint().Images.FirstOrDefault(x => x.Id == i.Id) is PhotoItem photo)
			{
				photo.Time = i.Time;
				new WaypointCollectionRepository(WorkspaceManager.Instance.DB).UpdateImage(photo);
			}
		}

		// Only these five fields are copied back. Other fields changed on the clone are not
		// applied.
		GetOriginalWaypoint().Latitude = GetEditedWaypoint().Latitude;
		GetOriginalWaypoint().Longitude = GetEditedWaypoint().Longitude;
		GetOriginalWaypoint().Name = GetEditedWaypoint().Name;
		GetOriginalWaypoint().Symbol = GetEditedWaypoint().Symbol;
		GetOriginalWaypoint().Time = GetEditedWaypoint().Time;

		new UpdateWaypointAction(GetOriginalWaypoint().WaypointCollection, GetOriginalWaypoint(), "Modify Waypoint").getExecute()();

		if (GetEditedWaypoint() != null)
		{
			WaypointCollectionsViewModel.Instance.SelectWaypointSet(GetEditedWaypoint().WaypointCollection);
		}
		base.ApplyChanges();
	}


	/// <summary>
	/// Built once, on first read, from the clone's Notes and Images. The constructor relies on
	/// these being the collections it subscribes to.
	/// </summary>
	public List<WaypointAssetViewModel> WaypointAssets
	{
		get
		{
			if (_assets == null)
			{
				_assets = new List<WaypointAssetViewModel>();
				_assets.Add(new WaypointExportTab(GetEditedWaypoint(), GetEditedWaypoint().Notes));
				_assets.Add(new App.Commands.ImageImportPage(GetEditedWaypoint(), GetEditedWaypoint().Images));
			}
			return _assets;
		}
	}

	public bool ShowFullEdit
	{
		get
		{
			return _ShowFullEdit;
		}
		set
		{
			_ShowFullEdit = value;
			OnPropertyChanged("ShowFullEdit");
		}
	}

	public NotifyingCollection<NamedRecord> WaypointCollections
	{
		get
		{
			return WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)];
		}
	}

	/// <summary>
	/// The setter changes only the clone. ApplyChanges compares it with the original's collection
	/// by reference.
	/// </summary>
	public WaypointCollection WaypointCollection
	{
		get
		{
			return GetEditedWaypoint().WaypointCollection;
		}
		set
		{
			GetEditedWaypoint().WaypointCollection = value;
			OnPropertyChanged("WaypointCollection");
		}
	}

	public RelayCommand DeleteWaypointCommand
	{
		get
		{
			return new RelayCommand(param => Delete(param));
		}
	}

	private void Delete(object param)
	{ 
		// The original is deleted, not the clone, and the dialog then closes with DialogResult
		// true.
		WaypointLayerViewModel.GetUndoManager().Execute(new WaypointDeleteAction(GetOriginalWaypoint().WaypointCollection, GetOriginalWaypoint()));
		DialogResult = true;
	}

	public string Title
	{
		get
		{
			return this._title;
		}

		set
		{
			_title = value;
		}
	}

	public bool ShowDeleteButton
	{
		get
		{
			return _ShowDelete;
		}

		set
		{
			_ShowDelete = value;
		}
	}


	public RelayCommand NewWaypointCollection
	{
		get
		{
			return new RelayCommand(param => AddCollection(param));
		}
	}

	private void AddCollection(object param)
	{
		// When the prompt returns null, the current collection stays.
		WaypointCollection col = WaypointCollectionCommand.PromptNewWaypointCollection();
		if(col != null)
		{
			WaypointCollection = col; 
		}
	}

	/// <summary>
	/// Apply needs a collection, because ApplyChanges and TimeLocalUtc both read it.
	/// </summary>
	protected override bool CanApplyChanges()
	{
		return GetEditedWaypoint().WaypointCollection != null;
	}







	public string Name
	{
		get
		{
			return GetEditedWaypoint().Name;
		}
		set
		{
			GetEditedWaypoint().Name = value;
		}
	}

	public string LatitudeString
	{
		get
		{
			return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, GetEditedWaypoint().Latitude);
		}
		set
		{
			// The text is parsed straight into the clone's latitude. Formatting and parsing both
			// go through CoordinateFormatter, so the box shows the same format it accepts.
			GetEditedWaypoint().Latitude = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, value);
		}
	}

	public string LongitudeString
	{
		get
		{
			return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, GetEditedWaypoint().Longitude);
		}
		set
		{
			var d = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, value);
			GetEditedWaypoint().Longitude = d;
		}
	}

	public string DepthString
	{
		get
		{
			return DepthUnitConverter.FormatDepth(GetEditedWaypoint().Depth_cm, null, true);
		}
	}

	/// <summary>
	/// The getter and setter both read the clone's collection time zone, so a collection must be
	/// set.
	/// </summary>
	public DateTime TimeLocalUtc
	{
		get
		{
			return DepthUnitConverter.ToDisplayTime(GetEditedWaypoint().Time, GetEditedWaypoint().WaypointCollection.TimeZone);
		}
		set
		{
			// With the local display setting, the value is taken as time in the collection's time
			// zone. Otherwise it is taken as UTC.
			GetEditedWaypoint().Time = SettingsStore.TimeDisplaySetting == eTimeDisplaySetting.Local ? TimeZoneInfo.ConvertTimeToUtc(value, GetEditedWaypoint().WaypointCollection.TimeZone) : TimeZoneInfo.ConvertTimeToUtc(value, TimeZoneInfo.Utc);
		}
	}

	/// <summary>
	/// Without a collection the colour ID is 0.
	/// </summary>
	public int ColourID
	{
		get
		{
			if (WaypointCollection == null) return 0;
			return WaypointCollection.ColourID;
		}
	}

	public SymbolChoice SymbolColour
	{
		get
		{
			// The cached choice is looked up again only when it no longer matches the clone's
			// symbol. If no choice matches, the old cached value is returned.
			if(_symbol_colour == null || _symbol_colour.SymbolId != GetEditedWaypoint().Symbol)
			{
				foreach (var s in Symbols)
				{
					if (s.SymbolId == GetEditedWaypoint().Symbol) _symbol_colour = s;
				}
			}
			return _symbol_colour;
		}
		set
		{
			// Setting the same choice object again does nothing. A new choice also sets Symbol,
			// which raises its own change notice.
			if(!ReferenceEquals(value, _symbol_colour))
			{
				_symbol_colour = value;
				Symbol = _symbol_colour.SymbolId;
				OnPropertyChanged("SymbolColour");
			}
		}
	}

	public WaypointSymbol.eWaypointSymbolId Symbol
	{
		get
		{
			return GetEditedWaypoint().Symbol;
		}
		set
		{
			if (value != GetEditedWaypoint().Symbol)
			{
				GetEditedWaypoint().Symbol = value;
				OnPropertyChanged("Symbol");
			}
		}
	}

	public sealed class SymbolChoice
	{
		public int ColourId;
		public WaypointSymbol.eWaypointSymbolId SymbolId;
	}

	/// <summary>
	/// Built once, with one choice for each symbol ID. Each choice keeps the ColourID read on first
	/// access, so a later change of collection does not update it.
	/// </summary>
	public List<SymbolChoice> Symbols
	{
		get
		{
			if (symbols == null)
			{
				symbols = new List<SymbolChoice>();
				foreach (WaypointSymbol.eWaypointSymbolId symbol in Enum.GetValues(typeof(WaypointSymbol.eWaypointSymbolId)))
				{
					symbols.Add(new SymbolChoice()
					{
						ColourId = ColourID,
						SymbolId = symbol
					});
					
				}
			}
			return symbols;
		}
	}

}

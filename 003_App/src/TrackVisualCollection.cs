/*
 * Builds a map layer for a track: a sonar overlay plus marker items for the hovered and the
 * selected track point. Changes on the track view model arrive through a weak property listener
 * and a TrackChanged handler and become VisualAssets notifications or
 * VisualAssetCollectionAssetChanged events with null arguments. The hover and selected items live
 * in two fields; each is added to VisualAssets with a property handler that later removes it
 * again.
 */
using System;
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;
using Views;

/// <summary>
///     A view model class representing a collection of visual assets.
/// </summary>
public sealed class TrackVisualCollection : VisualAssetLayerBase
{
    /// <summary>
    /// Held in a field so the weakly held listener stays alive as long as this collection.
    /// </summary>
    private WeakEventListener<PropertyChangedEventArgs> _weakPropertyChangedListener;
    private TrackPointsViewModel _avm;

    private TrackPointMenuItem _selectedTrackPointVisual;
    private TrackPointMenuItem _lastMouseOverTrackPointVisual;

    public TrackVisualCollection(TrackPointsViewModel avmInstance)
    {
        _avm = avmInstance;

        _weakPropertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(OnPropertyChangedWeakEventHandler);
        PropertyChangedEventManager.AddListener(_avm, _weakPropertyChangedListener, String.Empty);

        // Set up the handler
        // Listen for every asset changed event and simply generate a single one of these.

        _avm.TrackChanged += (o, e) =>
        {
            if(VisualAssetCollectionAssetChanged != null)
            {
                VisualAssetCollectionAssetChanged.Invoke(this, null);
            }

            OnPropertyChanged("VisualAssets");
        };

        AddVisualAsset(new SonarOverlayItem(this, _avm));
    }

    /// <summary>
    /// The empty property filter passes every change here; only VisualAssets, SelectedTrackPoint
    /// and names accepted by IsAssetChangedProperty have an effect.
    /// </summary>
    private void OnPropertyChangedWeakEventHandler(object sender, PropertyChangedEventArgs e)
    {
        string propertyName = e.PropertyName;

        switch (propertyName)
        {
            case "VisualAssets":
                OnPropertyChanged(propertyName);
                break;

            case "SelectedTrackPoint":
                ChangeSelectedTrackPoint(_avm.SelectedTrackPoint);
                break;

                default:
                if (IsAssetChangedProperty(propertyName)) VisualAssetCollectionAssetChanged?.Invoke(this, null);
                break;
        }
    }

    private static bool IsAssetChangedProperty(string propertyName)
    {
        // Checks the name against seven StringTable entries, looking each up again on every call.
        return propertyName == StringTable.Lookup(303883810)
               || propertyName == StringTable.Lookup(303883831)
               || propertyName == StringTable.Lookup(303927171)
               || propertyName == StringTable.Lookup(303927280)
               || propertyName == StringTable.Lookup(303906376)
               || propertyName == StringTable.Lookup(303883992)
               || propertyName == StringTable.Lookup(303899019);
    }

    public TrackPointMenuItem selected_track_point_visual { get { return _selectedTrackPointVisual; } }

    /// <summary>
    /// For a non-null sample, shows the track's dates in the status bar, adds a new hover item and
    /// puts its marker into the mouse-over state at longitude as x and latitude as y; null input
    /// returns null.
    /// </summary>
    public SelectableItem AddTrackVisual(DepthSample tp)
    {
        if(tp != null)
        {
            Views.MainViewModel.StatusBarViewModel.StatusText = TreeViewModels.Instance.TracksTreeViewModel.GetDates(tp.Track);

            _lastMouseOverTrackPointVisual = new TrackPointMenuItem(_avm, tp);
            _lastMouseOverTrackPointVisual.PropertyChanged += handle_visual_asset_property_changed;
            VisualAssets.Add(_lastMouseOverTrackPointVisual);

            // The as-cast yields null when the found component is not a TrackMarkerVisual, and the
            // marker call is then skipped.
            TrackMarkerVisual v = _avm.VisualProvider.FindComponent(_lastMouseOverTrackPointVisual) as TrackMarkerVisual;

            if (v != null)
            {
                v.MouseOver(new System.Windows.Point(tp.Longitude, tp.Latitude));
            }

            return _lastMouseOverTrackPointVisual;
        }

        return null;
    }

	/// <summary>
	/// Clears both the selected and the hover item first, so a new selection also drops the hover
	/// marker; a null sample only clears, leaving both fields unchanged.
	/// </summary>
	private void ChangeSelectedTrackPoint(DepthSample tp)
	{
	    if (_selectedTrackPointVisual != null)
	    {
	        remove_trackpoint_visual(_selectedTrackPointVisual);
	    }

        if (_lastMouseOverTrackPointVisual != null)
	    {
	        remove_trackpoint_visual( _lastMouseOverTrackPointVisual);
	    }

        if (tp != null)
		{
			_selectedTrackPointVisual = new TrackPointMenuItem(_avm, tp)
			{
				State = SelectableItem.SelectedState.Selected
			};

			_selectedTrackPointVisual.PropertyChanged += handle_visual_asset_property_changed;

			VisualAssets.Add(_selectedTrackPointVisual);

            TrackMarkerVisual v = _avm.VisualProvider.FindComponent(_selectedTrackPointVisual) as TrackMarkerVisual;

            if (v != null)
            {
                _avm.VisualProvider.BringForward(v, true);
            }
        }
	}

    /// <summary>
    /// Detaches the handler before removal so a removed item no longer calls back here; null is
    /// ignored.
    /// </summary>
    private void remove_trackpoint_visual(TrackPointMenuItem tpv)
    {
        if (tpv != null)
        {
            tpv.PropertyChanged -= handle_visual_asset_property_changed;
            VisualAssets.Remove(tpv);
        }
    }

    /// <summary>
    /// Any property change of a tracked item is checked: the hover item is removed once its state
    /// is Selected or Normal, the selected item only when it returns to Normal, and its field is
    /// cleared.
    /// </summary>
    private void handle_visual_asset_property_changed(object sender, PropertyChangedEventArgs e)
    {
        if(_lastMouseOverTrackPointVisual == sender && 
            _lastMouseOverTrackPointVisual.State == SelectableItem.SelectedState.Selected)
        {
            remove_trackpoint_visual(_lastMouseOverTrackPointVisual);
            _lastMouseOverTrackPointVisual = null;
        }
        else if(_lastMouseOverTrackPointVisual == sender && 
                _lastMouseOverTrackPointVisual.State == SelectableItem.SelectedState.Normal)
        {
            remove_trackpoint_visual(_lastMouseOverTrackPointVisual);
            _lastMouseOverTrackPointVisual = null;
        }
        else if(_selectedTrackPointVisual == sender && 
                _selectedTrackPointVisual.State == SelectableItem.SelectedState.Normal )
        {
            remove_trackpoint_visual(_selectedTrackPointVisual);
            _selectedTrackPointVisual = null; 
        }
    }

    public override GeographicExtent Extent
    {
        get
        {
            return _avm.Extent;
        }
    }
}

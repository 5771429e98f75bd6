/*
 * Keeps one visual item for each distinct record in a notifying collection, and the union of those
 * records' extents. The constructor subscribes weakly to add/remove, property-change and clear
 * events, then builds visuals for the records already present. A dictionary maps each record to
 * its visual, so removals can find it and duplicate records share one visual. Additions grow the
 * extent step by step, while removals, a clear or an asset's Extent change rebuild it from every
 * record.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using LorroZo.UserControls;
using LorroZo.ViewModels;

public sealed class VisualAssetCollection : VisualAssetLayerBase
{
    private readonly NotifyingCollection<NamedRecord> _visualAssetCollection;

    private readonly WeakEventListener<NotifyCollectionChangedEventArgs> _visualAssetChangedDisposable;
    private readonly WeakEventListener<ValueChangedEventArgs> _visualAssetPropertyDisposable;
    private readonly WeakEventListener<EventArgs> _visualAssetClearedDisposable;


    /// <summary>
    /// Maps each distinct record to its one visual; it is the only way back from a record to the
    /// visual that must be removed.
    /// </summary>
    private Dictionary<NamedRecord, SelectableItem> dict = new Dictionary<NamedRecord, SelectableItem>();



    private ProjectViewModel _project;

    private GeographicExtent _extent;
    private bool _isReadonly;

    /// <summary>
    /// The project is handed only to track visuals and the read-only flag only to map nodes.
    /// </summary>
    public VisualAssetCollection(NotifyingCollection<NamedRecord> collection, ProjectViewModel project = null, bool isReadOnly = false)
    {
        _visualAssetCollection = collection;
        _project = project;
        _isReadonly = isReadOnly;

        // The listeners are kept in readonly fields so they live as long as this object.
        _visualAssetChangedDisposable = new WeakEventListener<NotifyCollectionChangedEventArgs>(CollectionChanged);
        CollectionChangedEventManager.AddListener(collection, _visualAssetChangedDisposable);

        _visualAssetPropertyDisposable = new WeakEventListener<ValueChangedEventArgs>(Collection_AssetPropertyChanged);
        ObservableWeakEventManager<NamedRecord>.Subscribe(collection, _visualAssetPropertyDisposable);

        _visualAssetClearedDisposable = new WeakEventListener<EventArgs>(Collection_CollectionCleared);
        WeakPropertyChangedManager<NamedRecord>.Subscribe(collection, _visualAssetClearedDisposable);


        foreach (var asset in collection)
        {
            // A record that appears twice gets one visual, mapped and hooked once.
            if (!dict.ContainsKey(asset))
            {
                var ctl = CreateVisualAsset(asset);
                AddVisualAsset(ctl);
                dict.Add(asset, ctl);
                ctl.VisualAssetChanged += Ctl_VisualAssetChanged;
            }
        }
        UpdateFullExtent();
    }

    /// <summary>
    /// Picks the visual by the record's runtime type. Any other type throws, including
    /// WaypointCollection, even though GetExtent handles it.
    /// </summary>
    private  SelectableItem CreateVisualAsset(NamedRecord serializableEntity)
    {
        if (serializableEntity is GPSDepthTrack)
            return new VisualAssetTrackAsset(serializableEntity as GPSDepthTrack, _project);
        else if (serializableEntity is UserMap)
            return new MapNode(serializableEntity as UserMap, _isReadonly);
        else if (serializableEntity is Project)
            return new VisualAssetProjectAsset((serializableEntity as Project));
        else if (serializableEntity is BackgroundImage)
            return new BackgroundImageLayerViewModel(serializableEntity as BackgroundImage);

        throw new Exception($"Can not create a visual asset for the given type:  {serializableEntity.GetType().ToString()}");
    }

    private void Collection_CollectionCleared(object sender, EventArgs e)
    {
        // The visual list is copied first because RemoveVisual changes it during the loop; each
        // reverse lookup scans the dictionary by value.
        var values = new List<SelectableItem>(VisualAssets);
        foreach (var source in values)
        {
            RemoveVisual(source);
            var item = dict.FirstOrDefault(x => x.Value == source).Key;

            if (item != null)
                dict.Remove(item);
        }

        UpdateFullExtent();
    }

    /// <summary>
    /// Removals run before additions. For [A, A], removing one A skips A because it is still in the
    /// collection, so the shared visual stays.
    /// </summary>
    private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
        {
            foreach (NamedRecord item in e.OldItems)
            {
                // Copies still in the collection share the one visual.
                if (_visualAssetCollection.Contains(item))
                    continue;

                // Every removed record that is no longer present must have a visual; otherwise
                // this throws.
                if (!dict.ContainsKey(item))
                    throw new Exception("collection does not contain item removed.  Thats weird.  Project Asset Collection");

                RemoveVisual(dict[item]);
                dict.Remove(item);
            }
            UpdateFullExtent();
        }
        if (e.NewItems != null)
        {
            foreach (NamedRecord item in e.NewItems)
            {
                // A record that is already mapped keeps its one visual.
                if (dict.ContainsKey(item))
                    continue;

                var ctl = CreateVisualAsset(item);
                AddVisualAsset(ctl);
                dict.Add(item, ctl);
                // An addition only widens the current extent instead of scanning every record.
                _extent = GetUpdatedExtent(Extent, item);
                OnPropertyChanged("Extent");
            }
        }
    }

    private void Ctl_VisualAssetChanged(object sender)
    {
    }

    private void Collection_AssetPropertyChanged(object sender, ValueChangedEventArgs e)
    {
        // Only an Extent change triggers a rebuild; any other property change is ignored.
        if (e.PropertyName == "Extent")
        {
            UpdateFullExtent();
        }
    }

    /// <summary>
    /// Returns null for record types without an extent, so those records do not widen the union.
    /// </summary>
    private GeographicExtent GetExtent(NamedRecord item)
    {
        if (item is GPSDepthTrack)
            return (item as GPSDepthTrack).Extent;
        if (item is BackgroundImage)
            return (item as BackgroundImage).Extent;
        if (item is Project)
            return (item as Project).Extent;
        else if (item is WaypointCollection)
            return (item as WaypointCollection).Extent;
        else if (item is UserMap)
            return (item as UserMap).Extent;
        return null;
    }
    private GeographicExtent GetUpdatedExtent(GeographicExtent ext1, NamedRecord item)
    {
        var ext2 = GetExtent(item);

        // The first non-null extent is copied into a new object, so _extent never starts as a
        // record's own extent instance. For example, null plus a track extent gives a copy, and
        // each later extent is merged through Union.
        if (ext1 == null && ext2 != null)
            return new GeographicExtent(ext2.MinLongitude, ext2.MinLatitude, ext2.MaxLongitude, ext2.MaxLatitude);
        else if (ext2 != null)
            return ext1.Union(ext2);
        else return ext1;
    }
    /// <summary>
    /// Folds every record, including duplicates, into one extent; an empty collection leaves the
    /// extent null and still raises the notice.
    /// </summary>
    private void UpdateFullExtent()
    {
        GeographicExtent ext = null;
        if (_visualAssetCollection.Count > 0)
        {
            foreach (var asset in _visualAssetCollection)
            {
                ext = GetUpdatedExtent(ext, asset);
            }
        }

        _extent = ext;
        OnPropertyChanged("Extent");
    }

    public override GeographicExtent Extent { get { return _extent; } }
}

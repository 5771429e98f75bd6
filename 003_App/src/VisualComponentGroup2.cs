using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;

/// <summary>
/// Group of visual providers with a combined extent.
/// </summary>
public sealed class VisualComponentGroup2 : ViewModelBase2, IGeographicExtentProvider, INotifyPropertyChanged, IVisualProvider, IVisualComponentEvents
{
    private List<IVisualProvider> _internalAssets;
    private readonly WeakEventListener<PropertyChangedEventArgs> _weakPropertyChangedHandler;

    /// <summary>
    /// Initializes a new instance of the <see cref="VisualComponentGroup2"/> class.
    /// </summary>
    /// <param name="assets">The assets.</param>
    public VisualComponentGroup2(IEnumerable<IVisualProvider> assets)            
    {
        // The listener forwards only Extent changes from child assets, so the group's combined
        // Extent is re-read whenever any child's extent moves.
        _weakPropertyChangedHandler =
            new WeakEventListener<PropertyChangedEventArgs>((sender, e) =>
                                                               {
                                                                   if (e.PropertyName == "Extent")
                                                                       OnPropertyChanged("Extent");
                                                               });
        foreach (IVisualProvider asset in assets)
        {
            AddComponent(asset);
        }
    }

    private List<IVisualProvider> InternalAssets
    {
        // Created lazily, so the list exists even when AddComponent runs from the constructor.
        get { return _internalAssets ?? (_internalAssets = new List<IVisualProvider>()); }
    }

    /// <summary>
    /// Adds the asset.
    /// </summary>
    /// <param name="asset">The asset.</param>
    public void AddComponent(IVisualProvider asset)
    {
        InternalAssets.Add(asset);
        // Each asset must implement INotifyPropertyChanged or this cast throws. The weak listener
        // keeps the asset from holding the group alive.
        PropertyChangedEventManager.AddListener((INotifyPropertyChanged)asset, _weakPropertyChangedHandler, string.Empty);           
        OnPropertyChanged("Extent");
    }

    /// <summary>
    /// Removes the asset.
    /// </summary>
    /// <param name="asset">The asset.</param>
    public void RemoveComponent(IVisualProvider asset)
    {           
        // Removing an asset that is not in the list still raises the Extent change.
        InternalAssets.Remove(asset);
        PropertyChangedEventManager.RemoveListener((INotifyPropertyChanged)asset, _weakPropertyChangedHandler, string.Empty);           
        OnPropertyChanged("Extent");
    }

    /// <summary>
    /// Gets the extent.
    /// </summary>
    /// <value>The extent.</value>
    public GeographicExtent Extent
    {
        get
        {
            // Assets with no extent are skipped. If no asset has an extent, the result is null
            // rather than an empty extent.
            GeographicExtent extent = null;
            foreach (var asset in InternalAssets)
            {
                if (asset.Extent != null)
                {
                    if (extent == null)
                    {
                        extent = asset.Extent;
                    }
                    else
                    {
                        extent = extent.Union(asset.Extent);
                    }
                }
            }
            return extent;
        }
    }

    /// <summary>
    /// Gets the number of visual components; the group has none of its own.
    /// </summary>
    public int VisualComponentCount
    {
        get { return 0; }
    }

    /// <summary>
    /// Gets the visual component at the index; the group has none of its own.
    /// </summary>
    /// <param name="index">The index.</param>
    public IVisualComponent GetVisualComponent(int index)
    {
        throw new ArgumentOutOfRangeException(nameof(index));
    }

    /// <summary>
    /// Generates the visual components.
    /// </summary>
    public void GenerateVisualComponents()
    {
    }

    /// <summary>
    /// Gets a value indicating whether this group provides an extent.
    /// </summary>
    public bool ExtentProvider
    {
        get { return true; }
    }

    public VisualComponentItemChangedEvent VisualComponentItemChangedEvent
    {
        get { return null; }
        set { }
    }

    public VisualComponentsChangedEvent VisualComponentsChangedEvent
    {
        get { return null; }
        set { }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;

#nullable disable

public sealed class MapViewModel : ViewModelBase2, IGeographicExtentProvider, INotifyPropertyChanged, IVisualProvider, IVisualComponentEvents
{
  private TileSourceLoader _mapTileServer;
  private readonly WeakEventListener<PropertyChangedEventArgs> _defaultMapSourceListener;
  private VisualComponentGroup _visualComponent;
  private VisualComponentItemChangedEvent _visualComponentItemChangedEvent;
  private VisualComponentsChangedEvent _visualComponentsChangedEvent;

  /// <summary>
  /// Constructor
  /// </summary>
  public MapViewModel()
  {
    this.MapTileServer = new TileSourceLoader(MapSourceRegistry.GetInstance().DefaultMapSource);
    // Held in a field because the weak event manager keeps the listener only weakly. Without the
    // field it could be collected and stop receiving changes.
    this._defaultMapSourceListener = new WeakEventListener<PropertyChangedEventArgs>(new EventHandler<PropertyChangedEventArgs>((sender, e) =>
    {
      this.MapTileServer.ChangeTileSource(MapSourceRegistry.GetInstance().DefaultMapSource);
      this._visualComponent?.Refresh();
      this.RaiseVisualComponentsChanged();
    }));

    // The registry singleton reaches this view model only through the weak event manager, so it
    // does not keep it alive. Only DefaultMapSource changes trigger the handler.
    PropertyChangedEventManager.AddListener((INotifyPropertyChanged) MapSourceRegistry.GetInstance(), (IWeakEventListener) this._defaultMapSourceListener, "DefaultMapSource");
    this.GenerateVisualComponents();
  }

  /// <inheritdoc />
  public bool ExtentProvider => false;

  public TileSourceLoader MapTileServer
  {
    get => this._mapTileServer;
    set => this._mapTileServer = value;
  }

  public void GenerateVisualComponents()
  {
    this._visualComponent = new VisualComponentGroup(this);
  }

  public void RaiseVisualComponentsChanged()
  {
    if (this.VisualComponentsChangedEvent == null)
      return;
    // Listeners get two calls in this order: first with the group as the second argument, then
    // with it as the first.
    this.VisualComponentsChangedEvent(this, new AssetsChangedEventArgs((IVisualComponent) null, (IVisualComponent) this._visualComponent));
    this.VisualComponentsChangedEvent(this, new AssetsChangedEventArgs((IVisualComponent) this._visualComponent, (IVisualComponent) null));
  }

  public int VisualComponentCount => this._visualComponent == null ? 0 : 1;

  /// <summary>
  /// Retrieve the specified scene item
  /// </summary>
  /// <param name="i"></param>
  /// <returns></returns>
  public IVisualComponent GetVisualComponent(int i)
  {
    // Only index 0 is accepted, and it returns null when no group exists. Any other index throws.
    return i == 0 ? (IVisualComponent) this._visualComponent : throw new Exception("Out of information error");
  }

  public GeographicExtent Extent => null;

  public VisualComponentItemChangedEvent VisualComponentItemChangedEvent
  {
    get => this._visualComponentItemChangedEvent;
    set => this._visualComponentItemChangedEvent = value;
  }

  public VisualComponentsChangedEvent VisualComponentsChangedEvent
  {
    get => this._visualComponentsChangedEvent;
    set => this._visualComponentsChangedEvent = value;
  }
}

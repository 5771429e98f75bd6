using System.ComponentModel;
using System.Windows.Controls;

#nullable disable

public sealed class LayerItemViewModel : ViewModelBase2
{
  private readonly MapLayerListController _controller;
  private readonly MapLayerViewModelBase _mapLayerViewModel;
  private ContentPresenter _contentPresenter;

  public LayerItemViewModel(MapLayerListController controller, MapLayerViewModelBase mapLayerViewModel)
  {
    this._controller = controller;
    this._mapLayerViewModel = mapLayerViewModel;
    (this.MapLayerViewModel as INotifyPropertyChanged).PropertyChanged += 
    new PropertyChangedEventHandler((sender, eventArgs) =>
    {
      string name = eventArgs.PropertyName;
      // Only these four layer properties are passed on, and all other changes are ignored.
      if (name != "IsVisible" && 
      name != "IsGenerated" && 
      name != "MapTileLayerRendererComponent" && 
      name != "ImageSource")
        return;
      this.OnPropertyChanged(eventArgs.PropertyName);
    });
  }

  public MapLayerViewModelBase MapLayerViewModel => this._mapLayerViewModel;

  public string Name => this.MapLayerViewModel.Name;

  public string ImageSource => this.MapLayerViewModel.ImageSource;

  public bool IsVisible
  {
    get => this.MapLayerViewModel.IsVisible;
    set => this.MapLayerViewModel.IsVisible = value;
  }

  public bool IsGenerated => this.MapLayerViewModel.IsGenerated;

  public ContextMenu ContextMenu
  {
    get => this._controller.LayerItemContextMenu;
    // The setter ignores the value and only raises a change, so bindings read the menu again from
    // the controller.
    set => this.OnPropertyChanged(nameof (ContextMenu));
  }

  public bool IsEditing
  {
    get => this.MapLayerViewModel.IsEditing;
    set => this.MapLayerViewModel.IsEditing = value;
  }

  /// <summary>
  /// Created once on first read and cached, with the layer view model as its content.
  /// </summary>
  public ContentPresenter ContentPresenter => 
  this._contentPresenter ?? (this._contentPresenter = new ContentPresenter()
  {
    Content = (object) this.MapLayerViewModel,
    ContentTemplateSelector = (DataTemplateSelector) new LayerTemplateSelector()
  });
}

/*
 * Supplies visual components for the sidescan mosaic view. SidescanVisualProvider exposes a single
 * mosaic component, built in its constructor from the view model's extent. It acts as an extent
 * provider and passes the view model's extent through. MosaicSegmentVisualProvider wraps a segment
 * view model in an adapter asset added at construction. It raises its own PropertyChanged when the
 * selected mosaic changes.
 */
using System;
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls;
using LorroZo.ViewModels.Mosaic;

public class SidescanVisualProvider : ViewModelBase2, IGeographicExtentProvider, INotifyPropertyChanged,
  IVisualProvider, IVisualComponentEvents
{
  private readonly SidescanMosaicViewModel _viewModel;

  public SidescanVisualProvider(SidescanMosaicViewModel viewModel)
  {
    _viewModel = viewModel;
    GenerateVisualComponents();
  }

  #region IVisualComponentProvider Members

  public GeographicExtent Extent
  {
    get { return _viewModel.Extent; }
  }

  public int VisualComponentCount
  {
    get
    {
      // Because the constructor builds the component, the count is 1 from then on.
      if (_mosaicVisualComponent != null) return 1;

      return 0;
    }
  }

  public bool ExtentProvider
  {
    get { return true; }
  }

  public IVisualComponent GetVisualComponent(int index)
  {
    // Index 0 is the only valid index; any other value throws.
    if (index == 0) return _mosaicVisualComponent;

    throw new Exception("No VisualEntities");
  }

  public void GenerateVisualComponents()
  {
    // Runs only once, so the component keeps the extent read at that time even if the view model's
    // extent changes later.
    if (_mosaicVisualComponent == null)
      _mosaicVisualComponent = new SidescanMosaicVisualComponent(Extent);
  }

  public VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get; set; }
  public VisualComponentsChangedEvent VisualComponentsChangedEvent { get; set; }

  #endregion

  private SidescanMosaicVisualComponent _mosaicVisualComponent;
}


public class MosaicSegmentVisualProvider : VisualAssetLayerBase
{
  protected readonly MosaicSegmentViewModel VM;
  private readonly WeakEventListener<PropertyChangedEventArgs> _weakModelListener;
  private SegmentViewModelAdapter EXTENT;

  public MosaicSegmentVisualProvider(MosaicSegmentViewModel vm)
  {
    VM = vm;
    _weakModelListener = new WeakEventListener<PropertyChangedEventArgs>(ViewModel_Change);
    PropertyChangedEventManager.AddListener(vm, _weakModelListener, string.Empty);
    AddExtent();
  }
  
  private void ViewModel_Change(object sender, PropertyChangedEventArgs e)
  {
    // Only this one property is forwarded, under the same name; other view model changes are
    // ignored.
    if (e.PropertyName == nameof(VM.SelectedMosaicFromSonarMosaicsSource))
    {
      OnPropertyChanged(nameof(VM.SelectedMosaicFromSonarMosaicsSource));
    }
  }

  private void AddExtent()
  {
    EXTENT = new SegmentViewModelAdapter(VM);
    AddVisualAsset(EXTENT);
  }

  internal SelectableItem GetSegmentComponent(MosaicSegmentViewModel vm)
  {
    // The adapter built in the constructor is returned whatever vm is passed.
    return EXTENT;
  }


  public override GeographicExtent Extent => VM.Extent;
}

/*
 * Map item for a single spot depth. It exposes the depth in centimetres and in the display unit,
 * builds the drag label for a group of hits, and edits the point and depth through a modal dialog.
 * Accepted edits update the item, and when the owning layer is not in edit mode they are saved to
 * the workspace database at once and the project is marked for regeneration.
 */
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.ProjectLayers;
using System;
using System.Collections.Generic;
using System.Linq;
using Views;

public sealed class SpotDepthMapItem : MapComponentBase
{
    private readonly SpotDepthLayerViewModel layerViewModel;

    public SpotDepthMapItem(SpotDepthComponent spotDepth, SpotDepthLayerViewModel layerViewModel)
        : base(spotDepth, null, MapLayer.eVectorColourScheme.RGB)
    {
        this.layerViewModel = layerViewModel;
        // Spot depths can be hovered, selected singly or in groups, and dragged.
        CanMouseOver = true;
        CanSelect = true;
        CanMultiSelect = true;
        CanDrag =true;
    }

    public SpotDepthComponent SpotDepth
    {
        // Null if the wrapped component is not a SpotDepthComponent.
        get { return Component as SpotDepthComponent; }
    }
    public SpotDepthLayerViewModel SpotDepthLayerViewModel
    {
        get { return layerViewModel; }
    }
    /// <summary>
    /// Depth is stored in centimetres. Setting it raises change notices for the unit views and
    /// redraws the item.
    /// </summary>
    public float DepthCm
    {
        get { return SpotDepth.GetDepth(); }
        set
        {
            SpotDepth.SetDepth(value);
            OnPropertyChanged("Depth");
            OnPropertyChanged("DepthInUnitString");
            OnPropertyChanged("DepthInUnit");
            OnExtentChanged();
        }
    }
    public string DepthInUnitString
    {
        get { return string.Format("Depth ({0})", DepthInUnit);}
    }

    public double DepthInUnit
    {
        // Converted from the stored centimetres on each read; the setter converts back and goes
        // through DepthCm, so the same change notices and redraw happen.
        get { return DepthUnitConverter.FormatDepthValue(SpotDepth.GetDepth(), null); }
        set { DepthCm = (float)DepthUnitConverter.ToCentimetres(value, null); }
    }

    public override void UpdateDragText(IEnumerable<ComponentViewModel> hitTestResults)
    {
        int count = hitTestResults.Count();
        // One hit gives "Drag 1 Spot Depth", three give "Drag 3 Spot Depths".
        DragText = string.Format("Drag {0} Spot Depth{1}",count,count > 1 ? "s":string.Empty);

        OnPropertyChanged("DragText");
    }

    public override void Edit()
    {
        var vm = new SpotDepthEditViewModel(SpotDepth);
        var window = new SpotDepthEditDialog()
        {
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = vm
        };
        var result = window.ShowDialog();
        // Cancelling leaves the item untouched; only an accepted dialog copies the edited point
        // and depth back.
        if (result == true)
        {
            Point.Longitude = vm.Point.Longitude;
            Point.Latitude = vm.Point.Latitude;
            DepthCm = vm.EditingDepthCm;
            // While the layer is in edit mode nothing is written to the database here.
            if (!SpotDepthLayerViewModel.IsEditing)
            {
                ActionDispatcher.Invoke(() =>
                    FeatureStore.SaveLayer(WorkspaceManager.Instance.DB, this.SpotDepth));
                SpotDepthLayerViewModel.CompositeTrackViewModel.ProjectViewModel.RegeneratePending = true;
            }
        }
    }
}

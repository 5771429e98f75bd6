/*
 * Displays one isobath as a polygon layer whose fill, value and range text come from the isobath
 * view model's depth brush and units.
 */
using LorroZo;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels.ProjectLayers;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

public sealed class IsobathVisual : PolygonLayer
{
    readonly IsobathVectorMapLayerViewModel isoVM;
    public IsobathVisual(IsobathVectorMapLayerViewModel isoVM, Isobath isobath, LayerContext context, MapLayer.eVectorColourScheme colourScheme, float wd) : base(isobath, context, colourScheme, wd)
    {
        this.isoVM = isoVM;
    }

    public Isobath Isobath { get { return Component as Isobath; } }

    public eDepthUnitsSetting Units { get { return isoVM.Units; } }
    public override Brush Brush
    {
        get
        {
            // An explicitly set base brush wins; otherwise the colour is chosen from the isobath's
            // starting depth in millimetres.
            return base.Brush != null ? base.Brush : isoVM.BrushForDepth(Isobath.DepthMm);
        }
    }

    public float Value { get { return Isobath.DepthMm; } }
    /// <summary>
    /// Shows the depth range from DepthMm to DepthToMm, with both values formatted in the view
    /// model's current units.
    /// </summary>
    public string ValueString { get { return string.Format("{0} - {1}", DepthUnitConverter.FormatDepthValue(Isobath.DepthMm, isoVM.Units), DepthUnitConverter.FormatDepthValue(Isobath.DepthToMm, isoVM.Units)); } }

    public override void UpdateDragText(IEnumerable<ComponentViewModel> components)
    {
        int count = components.Count();
        // One component gives "1 Isobath", three give "3 Isobaths", and zero gives "0 Isobath".
        DragText = string.Format("{0} Isobath{1}", count, count > 1 ? "s" : string.Empty);
        OnPropertyChanged("DragText");
    }
}

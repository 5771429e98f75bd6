using System;
using System.Windows.Media;
using LorroZo.Models.ProjectLayers;
using LorroZo.ui.dialogs;

/// <summary>
/// The drawing style of a vector layer or of one of its components: the own line style over the
/// parent (layer) context, resolved to a brush and a pen for the colour scheme and opacity. A
/// colour of a kind the scheme does not take is not drawn.
/// </summary>
public sealed class LayerContext
{
    private readonly LayerContext parent;
    private readonly LineStyle2 style;

    public event EventHandler<EventArgs> StyleChanged;

    public LayerContext(LayerContext parent, LineStyle2 style, MapLayer.eVectorColourScheme colourScheme, float opacity)
    {
        this.parent = parent;
        this.style = style ?? new LineStyle2(null);
        ColourScheme = colourScheme;
        Opacity = opacity;
    }

    public MapLayer.eVectorColourScheme ColourScheme { get; set; }

    public float Opacity { get; set; }

    public Brush Brush
    {
        get
        {
            Color? colour = ToColour(GetFill());
            if (!colour.HasValue)
                return null;
            var brush = new SolidColorBrush(colour.Value) { Opacity = Opacity };
            brush.Freeze();
            return brush;
        }
    }

    public Pen Pen
    {
        get
        {
            Color? colour = ToColour(GetOutline());
            if (!colour.HasValue)
                return null;
            var pen = new Pen(new SolidColorBrush(colour.Value) { Opacity = Opacity }, GetLineWidth() ?? 1);
            pen.Freeze();
            return pen;
        }
    }

    /// <summary>
    /// Writes the width and both colours to the own style, then tells the listeners.
    /// </summary>
    public void SetVectorStyle(int? lineWidth, IColourSource fill, IColourSource outline)
    {
        style.LineWidth = lineWidth;
        style.SetOwnFill(fill);
        style.SetOwnOutline(outline);
        StyleChanged?.Invoke(this, EventArgs.Empty);
    }

    private IColourSource GetFill()
    {
        return style.GetFillStyle() ?? parent?.GetFill();
    }

    private IColourSource GetOutline()
    {
        return style.GetOutlineStyle() ?? parent?.GetOutline();
    }

    private int? GetLineWidth()
    {
        return style.GetLineWidth() ?? parent?.GetLineWidth();
    }

    private Color? ToColour(IColourSource colour)
    {
        bool both = ColourScheme == MapLayer.eVectorColourScheme.Both;
        if ((both || ColourScheme == MapLayer.eVectorColourScheme.RGB) && colour is BitmapVectorColour rgb)
            return rgb.Colour;
        if ((both || ColourScheme == MapLayer.eVectorColourScheme.AT5) && colour is LowranceColourItem at5)
            return LowranceColorSelectViewModel.GetColorById(at5.LowranceColor.Id)?.Color;
        return null;
    }
}

/*
 * Mutable set of sidescan mosaic display and processing settings with a numeric Id, which defaults
 * to -1. Defaults are one noise reduction pass, blur radius 1, AGInfluence 0.75, opacity 1 and
 * display mode Closest; every setting without an initializer starts at zero or false. Clone copies
 * all settings into a new object.
 */
using System;
using LorroZo.Models.Mosaic;

public sealed class SidescanMosaicSettings : ICloneable
{
    /// <summary>
    /// The name is kept in a field behind get and set methods rather than a property, and starts as
    /// a string-table entry.
    /// </summary>
    private string _name = StringTable.Lookup(303940327);

    public SidescanMosaicSettings(long id = -1L)
    {
        Id = id;
    }

    public long Id { get; set; }

    public int NoiseReductionPasses { get; set; } = 1;

    public bool NoiseReduction { get; set; }

    public bool UseSharpening { get; set; }

    public int BlurRadius { get; set; } = 1;

    public float Sharpening { get; set; }

    public SidescanMosaic.MosaicDisplayMode DisplayMode { get; set; } = SidescanMosaic.MosaicDisplayMode.Closest;

    public string GetName()
    {
        return _name;
    }

    public void SetName(string name)
    {
        _name = name;
    }

    public int MinCurveRadius { get; set; }

    public double MaxSpeedMPS { get; set; }

    public int Brightness { get; set; }

    public int Contrast { get; set; }

    public float AGInfluence { get; set; } = 0.75f;

    public double Opacity { get; set; } = 1d;

    public int Gain { get; set; }

    public int SpreadingLoss { get; set; }

    public int AlongTrackPadding { get; set; }

    public int CrossTrackPadding { get; set; }

    public double DepthLineOpacity { get; set; }

    /// <summary>
    /// The copy gets Id -1, so it is a new unstored setting with every value of this one.
    /// </summary>
    public object Clone()
    {
        // A setting added to this class must also be copied here, or clones will carry its default
        // instead.
        SidescanMosaicSettings copy = new SidescanMosaicSettings(-1L);
        copy.Contrast = Contrast;
        copy.Brightness = Brightness;
        copy.SetName(GetName());
        copy.Opacity = Opacity;
        copy.MinCurveRadius = MinCurveRadius;
        copy.MaxSpeedMPS = MaxSpeedMPS;
        copy.NoiseReductionPasses = NoiseReductionPasses;
        copy.NoiseReduction = NoiseReduction;
        copy.UseSharpening = UseSharpening;
        copy.BlurRadius = BlurRadius;
        copy.Sharpening = Sharpening;
        copy.DisplayMode = DisplayMode;
        copy.AGInfluence = AGInfluence;
        copy.Gain = Gain;
        copy.SpreadingLoss = SpreadingLoss;
        copy.AlongTrackPadding = AlongTrackPadding;
        copy.CrossTrackPadding = CrossTrackPadding;
        copy.DepthLineOpacity = DepthLineOpacity;
        return copy;
    }
}

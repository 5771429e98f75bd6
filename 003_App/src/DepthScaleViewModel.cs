/*
 * Supplies the values shown by a depth scale legend. SetScale stores the depth extent, the units
 * and the palette, then raises change notices for every derived property. A palette with fixed
 * depths overrides the extent in the string forms, and units of None give "N/A" and an empty
 * legend.
 */
using LorroZo;

public sealed class DepthScaleViewModel : ViewModelBase2
{
    private eDepthUnitsSetting _units;
    private double _extMin, _extMax;
    private bool _visible = true;
    private ColorPalette _selectedPalette;

    public DepthScaleViewModel()
    {
    }

    public eDepthUnitsSetting Units
    {
        get { return _units; }
        set { _units = value; }
    }

    public ColorPalette SelectedPalette
    {
        get { return _selectedPalette; }
        set { _selectedPalette = value; }
    }

    /// <summary>
    /// SelectedPalette must not be null unless units is None, because both string getters read
    /// IsFixedDepth after the None check.
    /// </summary>
    public void SetScale(double extMin, double extMax, eDepthUnitsSetting units, ColorPalette selectedPalette)
    {
        Units = units;
        SelectedPalette = selectedPalette;
        _extMin = extMin;
        _extMax = extMax;

        // The Units and SelectedPalette setters raise nothing, so these notices are the only way
        // bindings learn of the new values.
        OnPropertyChanged("MinScaleDepth");
        OnPropertyChanged("MaxScaleDepth");
        OnPropertyChanged(nameof(MaxScaleDepthString));
        OnPropertyChanged(nameof(MinScaleDepthString));
        OnPropertyChanged(nameof(Units));
        OnPropertyChanged(nameof(DepthScaleLegend));
    }

    /// <summary>
    /// Unlike MinScaleDepthString, this value comes from the extent even when the palette has fixed
    /// depths.
    /// </summary>
    public double MinScaleDepth
    {
        get
        {
            return DepthUnitConverter.FormatDepthValue(_extMin, Units);
        }
    }

    public double MaxScaleDepth
    {
        get
        {
            return DepthUnitConverter.FormatDepthValue(_extMax, Units);
        }
    }

    /// <summary>
    /// The {0:0} format rounds to a whole number; for example, a converted depth of 12.6 shows as
    /// "13".
    /// </summary>
    public string MaxScaleDepthString
    {
        get
        {
            if (Units == eDepthUnitsSetting.None)
                return "N/A";

            else if (SelectedPalette.IsFixedDepth)
                return string.Format("{0:0}", DepthUnitConverter.FormatDepthValue(SelectedPalette.FixedMaxDepth, Units));
            else return string.Format("{0:0}", DepthUnitConverter.FormatDepthValue(_extMax, Units));
        }
    }

    public string MinScaleDepthString
    {
        get
        {
            if (Units == eDepthUnitsSetting.None)
                return "N/A";

            else if (SelectedPalette.IsFixedDepth)
                return string.Format("{0:0}", DepthUnitConverter.FormatDepthValue(SelectedPalette.FixedMinDepth, Units));
            else return string.Format("{0:0}", DepthUnitConverter.FormatDepthValue(_extMin, Units));
        }
    }

    /// <summary>
    /// The legend text is a string-table entry followed by the unit suffix.
    /// </summary>
    public string DepthScaleLegend
    {
        get
        {
            return Units != eDepthUnitsSetting.None ? StringTable.Lookup(303845226) + DepthUnitConverter.GetDepthSuffix(Units) : string.Empty;
        }
    }

    /// <summary>
    /// Starts as true, and this setter is the only member here that raises a notice for it.
    /// </summary>
    public bool Display
    {
        get { return _visible; }
        set
        {
            _visible = value;
            OnPropertyChanged(nameof(Display));
        }
    }
}

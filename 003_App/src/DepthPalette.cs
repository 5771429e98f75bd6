/*
 * Abstract view model for editing a depth colour palette. Edits go to a working palette,
 * currentPalette, while the target palette passed to the constructor is written only by
 * CopyToTarget. The editing setters raise PaletteChanged so callers can tell that something was
 * edited. Depth limits are stored in centimetres and converted to and from the chosen Units on
 * each get and set. Subclasses supply the colours for RefreshColours, the save and clear behaviour
 * and the min and max swatches, and they must assign currentPalette before any member that reads
 * it is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

public abstract class DepthPalette : ViewModelBase2
{
    /// <summary>
    /// Target palette. Only CopyToTarget writes into it.
    /// </summary>
    private readonly ColorPalette Data;

    /// <summary>
    /// Working palette that the properties read and write. It is never assigned here, so a subclass
    /// has to set it first.
    /// </summary>
    protected ColorPalette currentPalette;

    private bool _propertyChanged;

    private ColorPalette _selectedPalette;

    private NotifyingCollection<ColourSwatchBase> _SelectedColors;

    private Brush paletteGradient;

    protected DepthPalette(ColorPalette data)
    {
        this.Data = data;
    }

    public string DepthTypeString => this.currentPalette.PaletteTypeString;

    public ColorPalette Palette => this.currentPalette;

    public bool PaletteChanged
    {
        get => _propertyChanged;
        protected set => _propertyChanged = value;
    }

    public ColorPalette SelectedPalette
    {
        get => this._selectedPalette;
        set
        {
            this._selectedPalette = value;
            // Saving is skipped when the selection is cleared to null, but the change notification
            // and PaletteChanged still fire.
            if (this._selectedPalette != null)
                SavePalette(this._selectedPalette, this.currentPalette.UniqueIdentifier);
            OnPropertyChanged(StringTable.Lookup(303954548));
            this.PaletteChanged = true;
        }
    }

    public LorroZo.eDepthUnitsSetting Units
    {
        get
        {
            return this.currentPalette.Units;
        }
        set
        {
            this.currentPalette.Units = value;
            OnPropertyChanged(StringTable.Lookup(303860962));
            this.PaletteChanged = true;
        }
    }

    public string FriendlyName
    {
        get
        {
            return this.currentPalette.FriendlyName;
        }
        set
        {
            this.currentPalette.FriendlyName = value;
            this.PaletteChanged = true;
        }
    }

    public bool UseFixedDepthRange
    {
        get
        {
            return this.currentPalette.IsFixedDepth;
        }
        set
        {
            this.currentPalette.IsFixedDepth = value;
            this.PaletteChanged = true;
        }
    }

    public double MinDepth
    {
        get
        {
            // Without a fixed range the getter reports 0, whatever FixedMinDepth holds.
            if (this.currentPalette.IsFixedDepth)
            {
                return DepthUnitConverter.FormatDepthValue(this.currentPalette.FixedMinDepth, this.Units);
            }
            return 0.0;
        }
        set
        {
            // The entered value is in the current Units and is stored as centimetres narrowed to
            // float. The setter stores the value even when IsFixedDepth is false, but the getter
            // hides it until the range is fixed.
            this.currentPalette.FixedMinDepth = (float)DepthUnitConverter.ToCentimetres(value, this.Units);
            this.PaletteChanged = true;
        }
    }

    public double MaxDepth
    {
        get
        {
            if (this.currentPalette.IsFixedDepth)
            {
                return DepthUnitConverter.FormatDepthValue(this.currentPalette.FixedMaxDepth, this.Units);
            }
            return 0.0;
        }
        set
        {
            this.currentPalette.FixedMaxDepth = (float)DepthUnitConverter.ToCentimetres(value, this.Units);
            this.PaletteChanged = true;
        }
    }

    public string ShortDepthSuffix
    {
        get
        {
            return DepthUnitConverter.GetDepthSuffix(this.Units);
        }
    }

    /// <summary>
    /// Copies the colours, fixed-depth flag and limits, out-of-range colours, name and units onto
    /// the target, then returns that same target instance rather than a new palette.
    /// </summary>
    public ColorPalette CopyToTarget()
    {
        this.Data.set_colors(this.currentPalette.Palette);
        this.Data.IsFixedDepth = this.currentPalette.IsFixedDepth;
        this.Data.FixedMinDepth = this.currentPalette.FixedMinDepth;
        this.Data.FixedMaxDepth = this.currentPalette.FixedMaxDepth;
        this.Data.OutOfRangeMinColour = this.currentPalette.OutOfRangeMinColour;
        this.Data.OutOfRangeMaxColour = this.currentPalette.OutOfRangeMaxColour;
        this.Data.FriendlyName = this.currentPalette.FriendlyName;
        this.Data.Units = this.currentPalette.Units;
        return this.Data;
    }

    public bool Populated
    {
        get
        {
            // True if at least one swatch is populated, and false for an empty collection.
            return Enumerable.Any(this.SelectedColors, (ColourSwatchBase c) => c.Populated);
        }
    }

    public Brush GradientBrush
    {
        get
        {
            return currentPalette.GradientBrush;
        }
    }

    public NotifyingCollection<ColourSwatchBase> SelectedColors
    {
        get
        {
            // Created on first read, so this property never returns null.
            return this._SelectedColors ?? (this._SelectedColors = new NotifyingCollection<ColourSwatchBase>());
        }
    }

    public ICommand ClearPalette
    {
        get
        {
            // A new command is built on each read. Executing it ends up in the subclass
            // ClearColours.
            return new RelayCommand(new Action<object>(PaletteClearAction));
        }
    }

    public void RefreshColours()
    {
        // Rebuilds the working palette's colours from the subclass, then pushes each stop's brush
        // to the swatch at the same index.
        this.currentPalette.set_colors(GetDepthColoursFromCollection());
        // Index i pairs a palette entry with the swatch in the same position, so SelectedColors
        // must hold at least as many items as the palette.
        for (int i = 0; i < this.currentPalette.Palette.Count; i++)
        {
            this.SelectedColors[i].InterpolatedColor = this.currentPalette.Palette[i].CreateBrush();
        }
        this.PaletteChanged = true;
        OnPropertyChanged(StringTable.Lookup(303860930));
    }

    /// <summary>
    /// Separate from GradientBrush, which reads the working palette. This one holds only what is
    /// assigned to it and raises a change notification when set.
    /// </summary>
    public Brush PaletteGradient
    {
        get => paletteGradient;
        set
        {
            this.paletteGradient = value;
            OnPropertyChanged(StringTable.Lookup(303870302));
        }
    }

    private void PaletteClearAction(object o)
    {
        this.ClearColours();
    }

    /// <summary>
    /// Called from the SelectedPalette setter with the chosen palette and the working palette's
    /// identifier.
    /// </summary>
    protected abstract void SavePalette(ColorPalette InPalette, string CurrentPalette);

    public abstract ColourSwatchBase MinDepthColor { get; }

    public abstract ColourSwatchBase MaxDepthColor { get; }

    protected abstract void ClearColours();

    protected abstract void OnHomeAction();

    /// <summary>
    /// Supplies the colours that RefreshColours writes into the working palette.
    /// </summary>
    protected abstract IEnumerable<IColouredItem> GetDepthColoursFromCollection();
}

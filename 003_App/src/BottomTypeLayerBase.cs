/*
 * Base for bottom-type layer view models: it keeps one filter view model per bottom type, resolves
 * the selected layer from the active type, and holds a chosen colour palette and a selection flag,
 * raising change notices so bindings refresh.
 */
using System.Collections.Generic;
using LorroZo.Models;

public abstract class BottomTypeLayerBase : ViewModelBase2
{
    private Dictionary<eBottomType, HardnessFilterViewModel> imageMapLayers;

    protected eBottomType activeBottomType;

    protected bool selected;

    private ColorPalette selectedPalette = PaletteFactory.DefaultPalette();

    protected BottomTypeLayerBase(BottomHardnessSource hardness_manager)
    {
        this.hardness_manager = hardness_manager;
    }

    public BottomHardnessSource hardness_manager { get; }

    public List<eBottomType> AvailableBottomTypes => hardness_manager.AvailableHardnessTypes;

    /// <summary>
    /// Created on first read, so callers always get a non-null dictionary to fill; it starts empty.
    /// </summary>
    public Dictionary<eBottomType, HardnessFilterViewModel> LayerViewModels
    {
        get
        {
            if (imageMapLayers == null)
                imageMapLayers = new Dictionary<eBottomType, HardnessFilterViewModel>();
            return imageMapLayers;
        }
    }

    public virtual eBottomType ActiveBottomType
    {
        get => activeBottomType;
        set
        {
            activeBottomType = value;
            OnPropertyChanged(nameof(ActiveBottomType));
            // SelectedLayer is derived from the active type and has no setter, so its notice must
            // be raised here.
            OnPropertyChanged(nameof(SelectedLayer));
        }
    }

    public HardnessFilterViewModel SelectedLayer
    {
        get
        {
            // Returns null when no layer was registered for the active type, instead of letting
            // the indexer throw.
            if (!LayerViewModels.ContainsKey(ActiveBottomType))
                return null;
            return LayerViewModels[ActiveBottomType];
        }
    }

    public ColorPalette SelectedPalette
    {
        get => selectedPalette;
        set
        {
            selectedPalette = value;
            OnPropertyChanged(nameof(SelectedPalette));
        }
    }

    public IEnumerable<ColorPalette> PaletteCollection => PaletteFactory.AvailablePalettes();

    public virtual bool Selected
    {
        get => selected;
        set
        {
            selected = value;
            OnPropertyChanged(nameof(Selected));
        }
    }
}

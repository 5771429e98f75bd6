using LorroZo.Models.ProjectLayers;

/// <summary>
/// The palette chosen for a track, a map or a sonar channel, starting with the one it is given.
/// </summary>
public sealed class PaletteSelector : ViewModelBase2
{
    private ColorPalette selectedPalette;

    public PaletteSelector(MapLayer.eVectorColourScheme colourScheme, ColorPalette palette, bool channelPalette)
    {
        selectedPalette = palette;
    }

    public ColorPalette SelectedPalette
    {
        get { return selectedPalette; }
        set
        {
            selectedPalette = value;
            OnPropertyChanged();
        }
    }
}

using LorroZo.Models.ProjectLayers;

/// <summary>
/// The palette chosen for one use: the map, a track or a sonar channel.
/// </summary>
public sealed class PaletteSelector : ViewModelBase2
{
    private ColorPalette _selectedPalette;

    /// <summary>
    /// The colour scheme and the sonar flag are taken as the callers give them; nothing reads them
    /// yet.
    /// </summary>
    public PaletteSelector(MapLayer.eVectorColourScheme colourScheme, ColorPalette selectedPalette, bool sonar)
    {
        _selectedPalette = selectedPalette;
    }

    /// <summary>
    /// A new selection is also announced as "SelectedPaletteSettings", which a sonar channel's view
    /// model passes on to its views.
    /// </summary>
    public ColorPalette SelectedPalette
    {
        get { return _selectedPalette; }
        set
        {
            if (_selectedPalette != value)
            {
                _selectedPalette = value;
                OnPropertyChanged(nameof(SelectedPalette));
                OnPropertyChanged("SelectedPaletteSettings");
            }
        }
    }
}

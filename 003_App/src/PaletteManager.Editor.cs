using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using LorroZo;

public sealed partial class PaletteManager : ViewModelBase2
{
    private NotifyingCollection<DepthPalette> _palettes;
    private DepthPalette _selectedPalette;

    /// <summary>
    /// Loads the saved user palettes and selects the first one when any exist.
    /// </summary>
    public PaletteManager()
    {
        load_user_palettes();
        if (UserPalettes.Count > 0)
        {
            SelectedPalette = UserPalettes[0];
        }
    }

    /// <summary>
    /// Saves every populated palette and reports which palettes were added, removed or changed
    /// compared with the factory's current list.
    /// </summary>
    public ItemListHolder BuildPaletteChanges()
    {
        var populatedPals = UserPalettes.Where(a => a.Populated).Select(a => a.CopyToTarget()).ToList();
        var changedPals = UserPalettes.Where(a => a.PaletteChanged).Select(a => a.CopyToTarget()).ToList();

        // Added and removed are found by Contains, so they depend on how copied palettes compare
        // for equality.
        var newPals = populatedPals.Where(a => !PaletteFactory.UserPalettes.Contains(a)).ToList();
        var removedPals = PaletteFactory.UserPalettes.Where(a => !populatedPals.Contains(a)).ToList();

        PaletteFactory.user_pal_dao.save_all(populatedPals);
        var changes = new ItemListHolder();
        changes.SetPrimaryItems(newPals);
        changes.SetSecondaryItems(removedPals);
        changes.SetTertiaryItems(changedPals);
        return changes;
    }

    /// <summary>
    /// Wraps a model palette in its view model; an unrecognised type gives null, which callers add
    /// to the list as it is.
    /// </summary>
    private DepthPalette palette_for_type(ColorPalette a)
    {
        if (a is LorroZo.ViewModels.RGBDepthPalette vpal)
            return new RgbPaletteViewModel(vpal);

        if (a is LowranceColourPalette pt)
            return new At5PaletteViewModel(pt);

        return null;
    }

    private void load_user_palettes()
    {
        foreach (var a in PaletteFactory.UserPalettes)
        {
            UserPalettes.Add(palette_for_type(a));
        }
    }

    public NotifyingCollection<DepthPalette> UserPalettes => _palettes ?? (_palettes = new NotifyingCollection<DepthPalette>());

    public bool PaletteSelected => SelectedPalette != null;

    public DepthPalette SelectedPalette
    {
        get => _selectedPalette;
        set
        {
            _selectedPalette = value;
            OnPropertyChanged("PaletteSelected");
            OnPropertyChanged("SelectedPalette");
        }
    }

    #region Commands
    public ICommand NewRGBPaletteCommand => new RelayCommand(a => NewRGBPalette());
    public ICommand NewAT5PaletteCommand => new RelayCommand(a => NewAT5Palette());
    public ICommand DeletePaletteCommand => new RelayCommand(a => DeletePalette(), a => IsPaletteSelected());
    private void DeletePalette()
    {
        var window = new Views.ConfirmDialog{
            DataContext = new MessageDialogText
            {
                Title = "Delete Palette",
                Header = "Are you sure you would like to delete the currently selected palette?",
                DetailsText = "Delete Palette"
            }, 
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            Owner = System.Windows.Application.Current.MainWindow
        };
        if (window.ShowDialog() == true)
        {
            // After deletion the first remaining palette is selected; if none remain, the deleted
            // one stays selected.
            if (SelectedPalette != null) UserPalettes.Remove(SelectedPalette);
            if (UserPalettes.Count > 0)
                SelectedPalette = UserPalettes[0];
        }
    }

    private bool IsPaletteSelected()
    {
        return SelectedPalette != null;
    }

    private void NewRGBPalette()
    {
        var newrgb = new LorroZo.ViewModels.RGBDepthPalette(Guid.NewGuid().ToString());
        var pal = palette_for_type(newrgb);
        UserPalettes.Add(pal);
        SelectedPalette = pal;
    }

    private void NewAT5Palette()
    {
        var newat5 = new LowranceColourPalette(Guid.NewGuid().ToString());
        var pal = palette_for_type(newat5);
        UserPalettes.Add(pal);
        SelectedPalette = pal;
    }

    public RelayCommand ExportPalettes => new RelayCommand(a => ExportPals(), a => PalettesSelected());

    public RelayCommand ImportPalettes => new RelayCommand(a => Import());

    /// <summary>
    /// Appends every RGB and AT5 palette from the chosen XML file, with DTD processing and external
    /// resolution turned off; any failure is swallowed, so a bad file may leave only part of its
    /// palettes added.
    /// </summary>
    private void Import()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Scripted GPS Palette XML File|*.pal.xml|Legacy Scripted GPS Palette XML File|*.palette",
            RestoreDirectory = true,
            Multiselect = false
        };
        if (dialog.ShowDialog() != true) return;
        try
        {
            var xmlstream = new StreamReader(dialog.FileName);
            {
                var xmlizer = new System.Xml.Serialization.XmlSerializer(typeof(PaletteCollection));
                var xmlreader = XmlReader.Create(xmlstream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });

                if (xmlizer.Deserialize(xmlreader) is PaletteCollection colllection)
                {
                    foreach (var pal in colllection.UserPalettes)
                    {
                        if (pal is LorroZo.UserPalette rgbpal)
                        {
                            UserPalettes.Add(palette_for_type(
                                new LorroZo.ViewModels.RGBDepthPalette(rgbpal.Palette, pal.unique_identifier)
                                {
                                    FriendlyName = pal.FriendlyName, Units = pal.Units,
                                    IsFixedDepth = pal.FixedDepth,
                                    FixedMinDepth = pal.MinDepth, FixedMaxDepth = pal.MaxDepth,
                                    OutOfRangeMinColour = rgbpal.MinDepthColour == null
                                        ? null
                                        : new ColourStop2(rgbpal.MinDepthColour.Value),
                                    OutOfRangeMaxColour = rgbpal.MaxDepthColour == null
                                        ? null
                                        : new ColourStop2(rgbpal.MaxDepthColour.Value)
                                }));
                        }
                        else if (pal is LorroZo.AT5UserPalette at5pal)
                        {
                            UserPalettes.Add(palette_for_type(
                                new LowranceColourPalette(at5pal.Palette, pal.unique_identifier)
                                {
                                    FriendlyName = pal.FriendlyName, Units = pal.Units,
                                    IsFixedDepth = pal.FixedDepth,
                                    FixedMinDepth = pal.MinDepth, FixedMaxDepth = pal.MaxDepth,
                                    OutOfRangeMinColour = at5pal.MinDepthColour == null ? null : new LowranceColorItem(new LorroZo.FileHandling.Lowrance.lowrance_color(at5pal.MinDepthColour.Value)),
                                    OutOfRangeMaxColour = at5pal.MaxDepthColour == null ? null : new LowranceColorItem(new LorroZo.FileHandling.Lowrance.lowrance_color(at5pal.MaxDepthColour.Value))
                                }));
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private bool PalettesSelected()
    {
        return UserPalettes.Count > 0;
    }

    /// <summary>
    /// Only RGB and AT5 view models are exported; other palette types are left out of the file.
    /// </summary>
    private void ExportPals()
    {
        var collection = new PaletteCollection();
        foreach (var viewmodelPal in UserPalettes)
        {
            if (viewmodelPal is RgbPaletteViewModel)
            {
                collection.UserPalettes.Add(new LorroZo.UserPalette(viewmodelPal.Palette as LorroZo.ViewModels.RGBDepthPalette));
            }
            else if (viewmodelPal is At5PaletteViewModel)
            {
                collection.UserPalettes.Add(new LorroZo.AT5UserPalette(viewmodelPal.Palette as LowranceColourPalette));
            }
        }

        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "Scripted GPS Palette XML File|*.pal.xml|Legacy Scripted GPS Palette XML File|*.palette",
            RestoreDirectory = true
        };
        if (dialog.ShowDialog() != true) return;
        {
            using (TextWriter xmlstream = new StreamWriter(dialog.FileName))
            {
                var xmlizer = new System.Xml.Serialization.XmlSerializer(typeof(PaletteCollection));
                xmlizer.Serialize(xmlstream, collection);
                xmlstream.Close();
            }
        }
    }
    #endregion

}

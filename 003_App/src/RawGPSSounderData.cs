using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using LorroZo;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;
using LorroZo.Database;
using LorroZo.Models;
using eProjectMapLayerType = LorroZo.Models.ProjectLayers.MapLayer.eProjectMapLayerType;

/// <summary>
/// Enumerates sounder records from one log file, skipping unparseable packets and channel jumps and
/// carrying the last non-zero depth forward over zero readings.
/// </summary>
public sealed class SounderFileReader2 : ProfileSourceBase
{
    private readonly string _filePath;
    private readonly GPSSounderProfile _profile;

    public SounderFileReader2(string filePath, GPSSounderProfile profile)
    {
        _filePath = filePath;
        _profile = profile;
    }

    /// <summary>
    /// Returns the file's embedded Unix timestamp, or DateTimeOffset.MinValue when the header check
    /// fails or the time is before 2012 or more than ten days past now.
    /// </summary>
    public static DateTimeOffset ReadFileTimestamp(string file_path)
    {
        using (BinaryReader file = new BinaryReader(new FileStream(file_path, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            // Skips the 8-byte file header; the chunk size that follows is read at stream position
            // 8.
            file.ReadInt64();
            var position = file.BaseStream.Position;
            var chk_size = file.ReadInt32();
            // A chunk size equal to its own offset (8) or zero is the only layout accepted; any
            // other value falls straight through to MinValue.
            if (position == chk_size || chk_size == 0)
            {
                // The timestamp sits 36 bytes past the chunk size field, so it is read from offset
                // 48.
                file.ReadBytes(36);
                var time = DateTimeOffset.FromUnixTimeSeconds(file.ReadInt32());
                if (time > new DateTimeOffset(new DateTime(2012, 1, 1)) && time < DateTimeOffset.Now + new TimeSpan(10, 0, 0, 0))
                {
                    return time;
                }
            }
        }
        return DateTimeOffset.MinValue;
    }

    /// <summary>
    /// The file stays open until enumeration finishes or the enumerator is disposed, because the
    /// reader is held inside the iterator.
    /// </summary>
    public override IEnumerator<SonarRecord> GetEnumerator()
    {
        using (var file = new BinaryReader(new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            // Skips the same 8-byte header as ReadFileTimestamp so parsing starts at the first
            // record.
            file.ReadInt64();

            int last_channel = -1;
            var parser = new RecordParser();
            var last_depth = 0d;

            while (file.BaseStream.Position < file.BaseStream.Length)
            {
                SonarRecord packet = parser.build_packet(file, 0L);

                // A null packet, or a channel differing by 120000 or more from the last accepted
                // one, is dropped without updating last_channel, so one bad jump cannot shift the
                // reference.
                if (packet == null ||
                    (last_channel != -1 && last_channel != int.MinValue && packet.GetChannel() != int.MinValue && Math.Abs(packet.GetChannel() - last_channel) >= 120000))
                {
                    continue;
                }

                try
                {
                    // The absolute value is stored, so a negative channel is compared by magnitude
                    // on the next packet.
                    last_channel = Math.Abs(packet.GetChannel());

                    // A depth within 1e-7 of zero counts as missing and is replaced by the last
                    // non-zero depth; before any non-zero depth it stays zero.
                    if (MathUtils.within_epsilon(packet.GetDepth(), 0, 0.0000001))
                    {
                        if (!MathUtils.within_epsilon(last_depth, 0, 0.0000001))
                        {
                            packet.SetDepth(last_depth);
                        }
                    }
                    else
                    {
                        // Only non-zero depths update the carried value, so a run of zeros keeps
                        // the depth seen before the run.
                        last_depth = packet.GetDepth();
                    }

                    // record progress
                    ReportProgress((100 * file.BaseStream.Position) / (double)file.BaseStream.Length);
                }
                catch (Exception)
                {
                    // A packet that throws while being adjusted is dropped rather than ending the
                    // enumeration.
                    continue;
                }

                yield return packet;
            }
        }
    }
}

/// <summary>
/// Holds a position index with a validity flag stored as 1 or 0.
/// </summary>
public struct SpotKey
{
    public int position;
    public int dbg_idx;
    public int isValid;
    private readonly int last_fixtype;

    public SpotKey(int index, int position, bool isValid)
    {
        dbg_idx = index;
        this.position = position;
        this.isValid = isValid ? 1 : 0;
        last_fixtype = 0;
    }
}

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

public abstract class DrawingVisualBase : DrawingVisual
{
    public abstract void Render(Views.RenderContext context);
}

/*
 * Builds the track entries of the geo plotter's context menus, and the commands behind them. Each
 * of the project, contour and sidescan mosaic submenus starts with an entry that targets nothing.
 * After it comes one entry for each project or mosaic in the workspace. The single- and
 * multi-asset overrides add these entries after a separator. The nested commands hold their target
 * and a copy of the tracks, and they ask for a project when they have none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.UserControls;
using LorroZo.ViewModels;

public sealed class TrackContextMenuGenerator : ContextMenuGenerator
{
    private readonly Views.GeoPlotterViewModel geoPlotter_;

    public TrackContextMenuGenerator(Views.GeoPlotterViewModel geoPlotter) : base(geoPlotter)
    {
        geoPlotter_ = geoPlotter;
    }

    /// <summary>
    /// Builds the track menu items for a single <see cref="GPSDepthTrack"/>
    /// </summary>
    public static List<object> BuildTrackMenuItems(GPSDepthTrack track)
    {
        // Wraps the track in a list so both overloads build menus the same way.
        return BuildTrackMenuItems(new List<GPSDepthTrack> { track });
    }

    /// <summary>
    /// Builds the track menu items for the specified <see cref="GPSDepthTrack"/>s
    /// </summary>
    public static List<object> BuildTrackMenuItems(List<GPSDepthTrack> tracks)
    {
        var items = new List<object>();
        // An empty list still produces the project and contour menus, with every item in them
        // disabled.
        var hasTracks = tracks.Count > 0;
        // The suffix is added for zero or several tracks and left out for exactly one: 1 track
        // gives an empty suffix, while 0 or 3 tracks get it.
        var plural = tracks.Count > 1 || tracks.Count == 0 ? StringTable.Lookup(303926342) : string.Empty;

        // The header is a shared prefix, the suffix, then text for this menu; the contour and
        // mosaic menus follow the same pattern.
        var projectMenu = new MenuItem
        {
            Header = StringTable.Lookup(303872925) + plural + StringTable.Lookup(303893625),
            Icon = CreateIcon(StringTable.Lookup(303893507)),
            IsEnabled = hasTracks
        };
        // A null project makes ProjectTracksCommand prompt for a project when it runs.
        projectMenu.Items.Add(new MenuItem
        {
            Header = StringTable.Lookup(303893700),
            Command = new ProjectTracksCommand(null, tracks),
            Icon = CreateIcon(StringTable.Lookup(303893736)),
            IsEnabled = hasTracks
        });

        // The project list is read once here and reused for the contour menu, so both submenus
        // list the same projects in the same order.
        var projects = WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)].Cast<Project>().ToList();
        foreach (var project in projects)
        {
            projectMenu.Items.Add(new MenuItem
            {
                Header = project.Name,
                Command = new ProjectTracksCommand(project, tracks),
                IsEnabled = hasTracks
            });
        }
        items.Add(projectMenu);

        var contourMenu = new MenuItem
        {
            Header = StringTable.Lookup(303872925) + plural + StringTable.Lookup(303872930),
            Icon = CreateIcon(StringTable.Lookup(303893507)),
            IsEnabled = hasTracks
        };
        contourMenu.Items.Add(new MenuItem
        {
            Header = StringTable.Lookup(303893700),
            Command = new ContourMapCommand(null, tracks),
            Icon = CreateIcon(StringTable.Lookup(303893736)),
            IsEnabled = hasTracks
        });
        foreach (var project in projects)
        {
            contourMenu.Items.Add(new MenuItem
            {
                Header = project.Name,
                Command = new ContourMapCommand(project, tracks),
                IsEnabled = hasTracks
            });
        }
        items.Add(contourMenu);

        // The mosaic menu appears only under this license flag, and it offers only the tracks that
        // carry sidescan data.
        if (Views.LicenseStatus.Instance.SideScanEnabled)
        {
            var sidescanTracks = tracks.Where(t => t.HasSidescan).ToList();
            // When none of the selected tracks has sidescan, the menu is disabled, e.g. two tracks
            // without sidescan give a disabled mosaic menu.
            var mosaicEnabled = sidescanTracks.Count > 0 && Views.LicenseStatus.Instance.SideScanEnabled;

            var mosaicMenu = new MenuItem
            {
                Header = StringTable.Lookup(303872925) + plural + StringTable.Lookup(303872077),
                Icon = CreateIcon(StringTable.Lookup(303883387)),
                IsEnabled = mosaicEnabled
            };
            // A null mosaic is passed to MosaicTrackCommand for this first entry.
            mosaicMenu.Items.Add(new MenuItem
            {
                Header = StringTable.Lookup(303872082),
                Command = new MosaicTrackCommand(null, sidescanTracks),
                Icon = CreateIcon(StringTable.Lookup(303893736)),
                IsEnabled = mosaicEnabled
            });

            var mosaics = WorkspaceManager.Instance.WorkspaceAssets[typeof(SidescanMosaic)].Cast<SidescanMosaic>().ToList();
            foreach (var mosaic in mosaics)
            {
                // Inside this loop mosaics.Count is at least one, so each per-mosaic entry is
                // enabled, whatever sidescanTracks holds.
                mosaicMenu.Items.Add(new MenuItem
                {
                    Header = mosaic.Name,
                    Command = new MosaicTrackCommand(mosaic, sidescanTracks),
                    IsEnabled = mosaics.Count > 0
                });
            }
            items.Add(mosaicMenu);
        }

        return items;
    }

    /// <summary>
    /// A null asset gives an empty menu; otherwise the asset's own items come first, then the track
    /// items for a track asset.
    /// </summary>
    protected override IEnumerable<object> SingleAssetMenuItems(SelectableItem asset)
    {
        if (asset != null)
        {
            // ProvideMenuItems' result is copied into a new list, so adding entries leaves that
            // result unchanged.
            IList<object> items = new List<object>(asset.ProvideMenuItems());
            if (asset is VisualAssetTrackAsset trackAsset)
            {
                var trackItems = BuildTrackMenuItems(trackAsset.Track);
                if (trackItems.Count > 0)
                {
                    items.Add(new Separator());
                    foreach (var item in trackItems)
                    {
                        items.Add(item);
                    }
                }
            }
            return items;
        }
        return new List<object>();
    }

    /// <summary>
    /// Unlike the single-asset case, only track items are built here; the assets' own items are not
    /// included.
    /// </summary>
    protected override IEnumerable<object> MultiAssetMenuItems(List<SelectableItem> assets)
    {
        var items = new List<object>();
        if (assets != null && assets.Count > 0)
        {
            if (assets.Any(a => a is VisualAssetTrackAsset))
            {
                // OfType drops non-track assets, so a mixed selection builds menus for its tracks
                // only.
                var trackItems = BuildTrackMenuItems(assets.OfType<VisualAssetTrackAsset>().Select(a => a.Track).ToList());
                if (trackItems.Count > 0)
                {
                    items.Add(new Separator());
                    items.AddRange(trackItems);
                }
            }
        }
        return items;
    }

    /// <summary>
    /// The URI string must be absolute, because Uri(string) throws otherwise; the icon is sized 16
    /// by 16.
    /// </summary>
    private static Image CreateIcon(string uri)
    {
        return new Image
        {
            Source = new BitmapImage(new Uri(uri)),
            Height = 16,
            Width = 16
        };
    }

    /// <summary>
    /// Builds contour map layers from tracks in a project, opening a project first if none is given
    /// </summary>
    internal sealed class ContourMapCommand : ICommand
    {
        /// <summary>
        /// This field is not readonly because Execute stores the project chosen at the prompt, so
        /// later runs of the same command skip the prompt.
        /// </summary>
        private Project project_;
        private readonly List<GPSDepthTrack> tracks_;

        internal ContourMapCommand(Project project, IEnumerable<GPSDepthTrack> tracks)
        {
            project_ = project;
            // The tracks are copied, so later changes to the caller's sequence do not change what
            // this command processes.
            tracks_ = new List<GPSDepthTrack>(tracks);
        }

        /// <summary>
        /// Enabled state comes from MenuItem.IsEnabled in the builder, and CanExecuteChanged is
        /// never raised here.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (project_ == null)
            {
                project_ = OpenProjectCommand.OpenProject(StringTable.Lookup(303941652), true);
            }
            // If no project is available after the prompt, nothing happens; a view model that is
            // not a ProjectViewModel is skipped by the null-conditional call.
            if (project_ != null)
            {
                (Views.MainViewModel.FindViewModel(project_, true) as ProjectViewModel)?.ContourMapViewModel.ProjectMapLayerManagerViewModel.CreateContours(tracks_);
            }
        }
    }

    /// <summary>
    /// Adds tracks to a project, opening a project first if none is given
    /// </summary>
    internal sealed class ProjectTracksCommand : ICommand
    {
        private Project project_;
        private readonly List<GPSDepthTrack> tracks_;

        /// <summary>
        /// This overload wraps a single track, so Execute treats it the same as a list.
        /// </summary>
        internal ProjectTracksCommand(Project project, GPSDepthTrack track)
        {
            project_ = project;
            tracks_ = new List<GPSDepthTrack> { track };
        }

        internal ProjectTracksCommand(Project project, IEnumerable<GPSDepthTrack> tracks)
        {
            project_ = project;
            tracks_ = new List<GPSDepthTrack>(tracks);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (project_ == null)
            {
                project_ = OpenProjectCommand.OpenProject(StringTable.Lookup(303941652), true);
            }
            if (project_ != null)
            {
                // The TrackCommand's delegate is taken and invoked at once with the stored project
                // and tracks.
                new TrackCommand(project_, tracks_).getExecute().Invoke();
            }
        }
    }
}

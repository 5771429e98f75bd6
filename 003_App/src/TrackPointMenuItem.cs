/*
 * Represents one depth sample in a track list as a selectable item and builds its context menu.
 * The menu offers delete and showing the point in the sonar or sidescan views. Composite tracks
 * also get edit and an inline water-level offset editor. The view actions forward to the owning
 * TrackPointsViewModel with this point.
 */
using LorroZo.RoutedCommands;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Views;

public sealed class TrackPointMenuItem : SelectableItem
{
    private DepthSample trackPoint;
    private TrackPointsViewModel track;

    public TrackPointMenuItem(TrackPointsViewModel track, DepthSample trackPoint)
    {
        TrackPoint = trackPoint;
        Track = track;
        // The item can be selected and hovered over but not dragged or added to a multi-selection.
        CanDrag = false;
        CanSelect = true;
        CanMouseOver = true;
        CanMultiSelect = false;
    }

    public DepthSample TrackPoint
    {
        get { return trackPoint; }
        set { trackPoint = value; }
    }

    public TrackPointsViewModel Track
    {
        get { return track; }
        private set { track = value; }
    }

    public override IEnumerable<object> ProvideMenuItems()
    {
        // Command predicates read TrackPoint when they are queried, so they follow later changes
        // to it. Sonar needs the track to have sonar data; sidescan needs sidescan data and the
        // licence flag.
        List<object> items = new List<object>
        {
            CommandIconCatalog.CreateMenuItem(ApplicationCommands.Delete, StringTable.Lookup(303925420)),
            new Separator(),
            new MenuItem
            {
                Header = StringTable.Lookup(303884162),
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri(StringTable.Lookup(303884179))),
                    Height = 16d,
                    Width = 16d
                },
                Command = new RelayCommand(new Action<object>(OnShowInSonar), new Predicate<object>(CanShowInSonar))
            },
            new MenuItem
            {
                Header = StringTable.Lookup(303883351),
                Icon = new Image
                {
                    Source = new BitmapImage(new Uri(StringTable.Lookup(303883387))),
                    Height = 16d,
                    Width = 16d
                },
                Command = new RelayCommand(new Action<object>(OnShowSidescan),
                    new Predicate<object>(parameter => TrackPoint.Track.HasSidescan && LicenseStatus.Instance.SideScanEnabled))
            }
        };

        // Composite tracks get an edit command and an embedded editor whose view model wraps the
        // point's track.
        if (Track.IsCompositeTrack)
        {
            items.Add(new Separator());
            items.Add(CommandIconCatalog.CreateMenuItem(RoutedUICommands.Edit, StringTable.Lookup(303883316)));
            items.Add(new TrackEditorView { DataContext = new WaterLevelOffsetViewModel(TrackPoint.Track) });
        }

        return items;
    }

    private void ShowInSonar()
    {
        Track.ShowTrackPointInSonar(TrackPoint);
    }

    private void ShowSidescan()
    {
        Track.ShowTrackPointSidescan(TrackPoint);
    }

    /// <summary>
    /// Command callbacks ignore their parameter and act on the current TrackPoint.
    /// </summary>
    private void OnShowInSonar(object parameter)
    {
        ShowInSonar();
    }

    private bool CanShowInSonar(object parameter)
    {
        return TrackPoint.Track.HasSonar;
    }

    private void OnShowSidescan(object parameter)
    {
        ShowSidescan();
    }
}

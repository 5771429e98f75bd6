/*
 * Wraps a GPS depth track as a tree node that exposes display strings for its start time, duration
 * and sonar channels, plus an icon path chosen by scan type. The channel text and its presence
 * flag are computed once in the constructor. The context menu extends the base menu: a single
 * selection adds a Render Extent entry, which switches to the master view and frames the track's
 * extent. Any selection then appends the items built from all selected tracks.
 */
using LorroZo.Models;
using System.Collections.Generic;
using System.Linq;
using Separator = System.Windows.Controls.Separator;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Views
{

    using System.Windows.Media.Imaging;

    public sealed class DepthTrackTreeItem : TreeNodeViewModel
    {
        private readonly GPSDepthTrack _gpsDepthTrack;
        private readonly bool _hasChannels;
        private readonly string _channels;

        public DepthTrackTreeItem(GPSDepthTrack gpsDepthTrack, FolderBrowserModel refelm)
            : base(gpsDepthTrack, refelm, true, true)
        {
            _gpsDepthTrack = gpsDepthTrack;
            // When Filenames is null, the null-conditional Count gives null and null > 0 is false,
            // so a missing or empty dictionary leaves HasChannels false and Channels null.
            if (_gpsDepthTrack.Filenames?.Count > 0)
            {
                // Each key is cast to the sonar channel enum, so the enum member names rather than
                // raw numbers are joined with ", ".
                _channels = "id: " + string.Join(", ", _gpsDepthTrack.Filenames.Keys
                        .Select(e => (LorroZo.Core.eSonarChannel)e)).TrimEnd(',');
                _hasChannels = true;
                return;
            }
            _hasChannels = false;
        }
       
        public override string Time => DepthUnitConverter.ToDisplayTime(_gpsDepthTrack.StartTime, _gpsDepthTrack.TimeZone).ToString("T");

        public bool HasChannels => _hasChannels;

        public string Channels => _channels;

        /// <summary>
        /// The span is EndTime minus StartTime formatted as hh:mm:ss; for example, a 90-minute
        /// track gives "length: 01:30:00".
        /// </summary>
        public string Length => "length: " + (_gpsDepthTrack.EndTime - _gpsDepthTrack.StartTime).ToString(@"hh\:mm\:ss");

        /// <summary>
        /// Sidescan takes precedence over plain sonar, and a track with neither yields null, so no
        /// icon is shown.
        /// </summary>
        public string SonarImage =>
            _gpsDepthTrack.HasSidescan
                ? "pack://application:,,,/Resources/Sidescan-icon.png"
                : _gpsDepthTrack.HasSonar
                ? "pack://application:,,,/Resources/EchoSounder-icon.png"
                : null;

        public override void CreateContextMenu()
        {
            base.CreateContextMenu();

            // Render Extent frames a single track, so it is offered only when fewer than two items
            // are selected.
            if (TreeViewModel.SelectedItems.Count < 2)
            {

                ContextMenu.Items.Add(new Separator());

                ContextMenu.Items.Add(new MenuItem
                {
                    Header = "Render Extent",
                    Command = new RelayCommand(o => ShowDepthTrackView()),
                    Icon = new Image
                    {
                        Source = new BitmapImage(new System.Uri(
                            "pack://application:,,,/LorroZo;component/Resources/expand.png")),
                        Height = 16,
                        Width = 16
                    },
                });
             

              
            }

            // Cast throws if any selected model is not a GPSDepthTrack, and the separator is added
            // only when the generator returns at least one item.
            List<object> menuitems = TrackContextMenuGenerator.BuildTrackMenuItems(TreeViewModel.GetSelectedModels(false)
                        .Cast<GPSDepthTrack>()
                        .ToList());
            if (menuitems.Count > 0)
            {
                ContextMenu.Items.Add(new Separator());
                foreach (var menu in menuitems)
                {
                    ContextMenu.Items.Add(menu);
                }
            }
            OnPropertyChanged("asset");

        }

        /// <summary>
        /// The master view is made active first so that the following SelectAndFrame call, which
        /// selects this model and zooms to its Extent, acts on the view now on screen.
        /// </summary>
        protected void ShowDepthTrackView()
        {

            MainViewHost.Instance.ActiveViewModel = MainViewModel.Instance.MasterViewViewModel;
            MainViewModel.Instance.MasterViewViewModel.SelectAndFrame(Model, ((GPSDepthTrack)Model).Extent);
        }

    }

}

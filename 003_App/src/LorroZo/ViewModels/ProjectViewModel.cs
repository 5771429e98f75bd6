using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

namespace LorroZo.ViewModels
{
    /// <summary>
    /// The dock view model of one project: its generation settings taken from the project, whether
    /// a regenerate is pending or running, which of its views is shown, and its tracks as menu
    /// entries. The views it shows are in ProjectViewModel.Views.cs.
    /// </summary>
    public sealed partial class ProjectViewModel : ViewModelBase3
    {
        private readonly Project model;
        private readonly ObservableCollection<ComponentTrack> componentTracks = new ObservableCollection<ComponentTrack>();
        private bool generating;
        private bool showExcludedAsLand;
        private eProjectView projectView;

        public ProjectViewModel(Project model)
        {
            this.model = model;
            foreach (GPSDepthTrack track in model.ComponentTracks)
                componentTracks.Add(new ComponentTrack(track));
            model.ComponentTracks.CollectionChanged += OnComponentTracksChanged;
        }

        public Project Model => model;

        public override string Name
        {
            get { return model.Name; }
            set { model.Name = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Kept in the project, so a project saved before it was regenerated still offers it.
        /// </summary>
        public bool RegeneratePending
        {
            get { return model.NeedsGenerate; }
            set { model.NeedsGenerate = value; OnPropertyChanged(); }
        }

        public bool Generating
        {
            get { return generating; }
            set { generating = value; OnPropertyChanged(); }
        }

        public eProjectView ProjectView
        {
            get { return projectView; }
            set { projectView = value; OnPropertyChanged(); }
        }

        public bool ShowExcludedAsLand
        {
            get { return showExcludedAsLand; }
            set { showExcludedAsLand = value; OnPropertyChanged(); }
        }

        public int MaxInterpolation => model.MaxInterpolation;

        public float WaterLevelOffsetCM => model.WaterLevelOffset;

        public int SmoothingKernelSize => model.SmoothingKernelSize;

        public eColourMode ColourMode => model.ColourMode;

        public ObservableCollection<ComponentTrack> ComponentTracks => componentTracks;

        /// <summary>
        /// The regenerate button shows whether a regenerate is pending and whether one runs.
        /// </summary>
        public void UpdateRegenerateButtonAttributes()
        {
            OnPropertyChanged(nameof(RegeneratePending));
            OnPropertyChanged(nameof(Generating));
        }

        /// <summary>
        /// The project panels' buttons: build the depth layers again, measure the volume by depth
        /// band, and write the grid as an ESRI text grid from a window of its own.
        /// </summary>
        public ICommand Regenerate => new RelayCommand(_ => ContourGenerator.StartContourGeneration());

        public ICommand AnalyseVolume => new RelayCommand(_ => ContourGenerator.StartVolumeAnalysis());

        public ICommand ExportEsriGrid => new RelayCommand(_ => new Window { Title = Name, Content = new EsriGridExporter(this), SizeToContent = SizeToContent.WidthAndHeight, Owner = Application.Current.MainWindow }.Show());

        private void OnComponentTracksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
                componentTracks.Clear();
            if (e.OldItems != null)
            {
                foreach (GPSDepthTrack track in e.OldItems)
                {
                    var entry = componentTracks.FirstOrDefault(c => c.Track == track);
                    if (entry != null)
                        componentTracks.Remove(entry);
                }
            }
            if (e.NewItems != null)
            {
                foreach (GPSDepthTrack track in e.NewItems)
                    componentTracks.Add(new ComponentTrack(track));
            }
        }

        /// <summary>
        /// A track of the project, offered for removal.
        /// </summary>
        public sealed class ComponentTrack
        {
            public ComponentTrack(GPSDepthTrack track)
            {
                Track = track;
            }

            public GPSDepthTrack Track { get; }
        }

        /// <summary>
        /// A workspace track the project does not hold, offered for adding, with how far it lies
        /// inside the project's map area.
        /// </summary>
        public sealed class CandidateTrack
        {
            public enum eTrackOverlapStatus { NoOverlap, PartialOverlap, AllOverlap }

            public CandidateTrack(GPSDepthTrack track, GeographicExtent area)
            {
                Track = track;
                if (area == null || !area.Overlaps(track.Extent))
                    TrackOverlapStatus = eTrackOverlapStatus.NoOverlap;
                else if (area.Contains(track.Extent.MinLatitude, track.Extent.MinLongitude) && area.Contains(track.Extent.MaxLatitude, track.Extent.MaxLongitude))
                    TrackOverlapStatus = eTrackOverlapStatus.AllOverlap;
                else
                    TrackOverlapStatus = eTrackOverlapStatus.PartialOverlap;
            }

            public GPSDepthTrack Track { get; }

            public eTrackOverlapStatus TrackOverlapStatus { get; }
        }
    }
}

using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models
{
    /// <summary>
    /// A survey project: the map it makes from its tracks, with the gridding, contour and depth
    /// display settings that ProjectRepository keeps in the Projects table, and its map layers.
    /// A setting change is raised, so the project's views regenerate or redraw.
    /// </summary>
    public partial class Project : NamedRecord
    {
        public const string TableName = "Projects";

        public Project(string name, long id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// The project's map layers, in the order they were added.
        /// </summary>
        public MapLayerList MapLayerManager { get; } = new MapLayerList();

        private eGridResolutionMode gridResolutionMode;
        public eGridResolutionMode GridResolutionMode
        {
            get { return gridResolutionMode; }
            set { gridResolutionMode = value; OnPropertyChanged(); }
        }

        private int mapGridResolution;
        public int MapGridResolution
        {
            get { return mapGridResolution; }
            set { mapGridResolution = value; OnPropertyChanged(); }
        }

        private int smoothingKernelSize;
        public int SmoothingKernelSize
        {
            get { return smoothingKernelSize; }
            set { smoothingKernelSize = value; OnPropertyChanged(); }
        }

        private int contourSpacingIndex;
        public int ContourSpacingIndex
        {
            get { return contourSpacingIndex; }
            set { contourSpacingIndex = value; OnPropertyChanged(); }
        }

        private bool showMinorContourLevels;
        public bool ShowMinorContourLevels
        {
            get { return showMinorContourLevels; }
            set { showMinorContourLevels = value; OnPropertyChanged(); }
        }

        private int maxInterpolation;
        public int MaxInterpolation
        {
            get { return maxInterpolation; }
            set { maxInterpolation = value; OnPropertyChanged(); }
        }

        private bool generateMinorContours;
        public bool GenerateMinorContours
        {
            get { return generateMinorContours; }
            set { generateMinorContours = value; OnPropertyChanged(); }
        }

        private bool limitMinorContours;
        public bool LimitMinorContours
        {
            get { return limitMinorContours; }
            set { limitMinorContours = value; OnPropertyChanged(); }
        }

        private double minorContourMinimum;
        public double MinorContourMinimum
        {
            get { return minorContourMinimum; }
            set { minorContourMinimum = value; OnPropertyChanged(); }
        }

        private double minorContourMaximum;
        public double MinorContourMaximum
        {
            get { return minorContourMaximum; }
            set { minorContourMaximum = value; OnPropertyChanged(); }
        }

        private eColourMode colourMode;
        public eColourMode ColourMode
        {
            get { return colourMode; }
            set { colourMode = value; OnPropertyChanged(); }
        }

        private bool depthDisplayRange;
        public bool DepthDisplayRange
        {
            get { return depthDisplayRange; }
            set { depthDisplayRange = value; OnPropertyChanged(); }
        }

        private int depthDisplayMinimumCM;
        public int DepthDisplayMinimumCM
        {
            get { return depthDisplayMinimumCM; }
            set { depthDisplayMinimumCM = value; OnPropertyChanged(); }
        }

        private int depthDisplayMaximumCM;
        public int DepthDisplayMaximumCM
        {
            get { return depthDisplayMaximumCM; }
            set { depthDisplayMaximumCM = value; OnPropertyChanged(); }
        }

        private double mapLayerOpacity;
        public double MapLayerOpacity
        {
            get { return mapLayerOpacity; }
            set { mapLayerOpacity = value; OnPropertyChanged(); }
        }

        private float waterLevelOffset;
        public float WaterLevelOffset
        {
            get { return waterLevelOffset; }
            set { waterLevelOffset = value; OnPropertyChanged(); }
        }

        private bool needsGenerate;
        public bool NeedsGenerate
        {
            get { return needsGenerate; }
            set { needsGenerate = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The area the map is made for; null when none is defined.
        /// </summary>
        private GeographicExtent definedMapRange;
        public GeographicExtent DefinedMapRange
        {
            get { return definedMapRange; }
            set { definedMapRange = value; OnPropertyChanged(); }
        }
    }
}

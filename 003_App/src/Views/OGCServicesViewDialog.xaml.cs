/*
 * Edits the settings of an HTTP tile map source in a dialog and turns them into a new source when
 * the user applies them. The constructor copies the fields of an existing HttpTileMapSource into
 * the bindable properties. The zoom setters keep MinZoom below MaxZoom. CanApplyChanges gates
 * ApplyChanges, which builds a new HttpTileMapSource that carries the edited source's cache id or
 * a new GUID. OpacityConverter maps a bool binding to full or reduced opacity.
 */
using System;
using System.Windows.Data;
using BruTile;
using LorroZo.MapTiles;

namespace Views
{
    public sealed class EditMapSourceViewModel : MapSourceEditorBase
    {
        int _maxZoom = 20;
        int _minZoom;
        public EditMapSourceViewModel(BruTileMapTileSource editMapSource)
        {
            EditMapSource = editMapSource;
            if (EditMapSource is HttpTileMapSource source)
            {
                FriendlyName = source.FriendlyName;
                // MinZoom is set before MaxZoom, so it is checked against the default maximum of
                // 20: a stored minimum of 21 is dropped here even when the stored maximum is 22.
                MinZoom = source.GetMinZoom();
                MaxZoom = source.MaxZoom;
                YAxis = source.YAxis;
                URL = source.GetMapTileUrl();
                UseServerNodes = source.GetUsesServerNodes();
                // Joins the node list with commas and trims trailing commas, so ["a","b"] becomes
                // "a,b"; a null list gives an empty string.
                ServerNodes = source.ServerNodes != null ? string.Join(",", source.ServerNodes).TrimEnd(',') : string.Empty;
            }
        }

        public override string WindowTitle => (EditMapSource == null ? "Add Map View" : "Edit Map View") + " - BruTile Mode";

        public string URL { get; set; }
        
        public int MinZoom
        {
            get => _minZoom;
            set
            {
                // Values out of range are ignored without notification and the old value stays;
                // with MaxZoom at 20, both 20 and -1 are rejected while 19 is kept.
                if (value < 0 || value >= MaxZoom)
                    return;
                _minZoom = value;
                OnPropertyChanged("MinZoom");
            }
        }
        public int MaxZoom
        {
            get => _maxZoom;
            set
            {
                // The allowed range is MinZoom + 1 to 22; with MinZoom at 5, both 5 and 23 are
                // ignored.
                if (value <= MinZoom || value > 22)
                    return;
                _maxZoom = value;
                OnPropertyChanged("MaxZoom");
            }
        }

        public YAxis YAxis
        {
            get => _axis;
            set
            {
                _axis = value;
                OnPropertyChanged("YAxis");
            }
        }
        public bool UseServerNodes { get; set; }
        public string ServerNodes { get; set; }
        private YAxis _axis = YAxis.OSM;

        /// <summary>
        /// A URL is always required, and when server nodes are enabled the node string must also be
        /// non-empty.
        /// </summary>
        protected override bool CanApplyChanges() => !string.IsNullOrEmpty(URL) && (!UseServerNodes || (UseServerNodes && !string.IsNullOrEmpty(ServerNodes)));

        protected override void ApplyChanges()
        {
            if (UseServerNodes && !string.IsNullOrEmpty(ServerNodes))
            {
                // "a,b" splits to ["a","b"]; entries are not trimmed, so "a, b" keeps the leading
                // space on the second node.
                string[] nodeArgs = ServerNodes.Split(',');
                var src = new HttpTileMapSource(FriendlyName, URL, MinZoom, MaxZoom, YAxis, UseServerNodes, nodeArgs);
                // Reusing the edited source's cache id ties the rebuilt source to the same cache;
                // a newly added source gets a new GUID.
                src.SetCacheId(EditMapSource == null ? Guid.NewGuid().ToString() : EditMapSource.GetCacheId());
                NewMapSource = src;
            }
            else
            {
                var src = new HttpTileMapSource(FriendlyName, URL, MinZoom, MaxZoom, YAxis, UseServerNodes, null);
                src.SetCacheId(EditMapSource == null ? Guid.NewGuid().ToString() : EditMapSource.GetCacheId());
                NewMapSource = src;
            }
            base.ApplyChanges();
        }
    }

    internal sealed class OpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes the value as a bool, so true gives 1.0 and false gives 0.7; a value that is
            // not a bool throws.
            if ((bool)value)
                return 1.0;
            return 0.7;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}

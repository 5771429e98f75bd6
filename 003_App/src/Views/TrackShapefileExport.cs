/*
 * Exports a set of GPS depth tracks to a shapefile. It holds the tracks, a base file name and the
 * export options. The ShapefileType property edits the options, and PointTypeSelected reflects
 * that choice. TryExport asks for a save path and, only if one is given, hands the tracks and
 * options to ShapefileExportManager to write the file.
 */
namespace Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using AC.AvalonControlsLibrary.Controls;
    using LorroZo.FileHandling;
    using LorroZo.FileHandling.Shapefile;
    using LorroZo.Models;
    using LorroZo.ViewModels;
    using LorroZo.ViewModels.Mosaic;

    public sealed class TrackShapefileExport : ExportOperation
    {
        private readonly IEnumerable<GPSDepthTrack> tracks;
        private readonly String baseName;
        private readonly ShapefileExportOptions options;

        public TrackShapefileExport(String name, IEnumerable<GPSDepthTrack> trackList, ShapefileExportOptions exportOptions)
        {            
            tracks = trackList;
            baseName = name;
            options = exportOptions;
        }

        public override string FormatDescription
        {
            get
            {
                return "Export to shapefile";
            }
        }

        #region Properties

        public bool PointTypeSelected
        {
            get { return ShapefileType == ShapefileWriter.eShapefileType.Point; }
        }

        public ShapefileWriter.eShapefileType ShapefileType
        {
            get { return Options.ShapefileType; }
            set
            {
                // Only PointTypeSelected is announced; no notification is raised under the name
                // ShapefileType.
                Options.ShapefileType = value;
                OnPropertyChanged(nameof(PointTypeSelected));
            }
        }

        public ShapefileExportOptions Options => options;
        #endregion

        public override bool TryExport()
        {
            String filename;
            // The suggested file name is baseName plus ".shp", so "Survey" becomes "Survey.shp".
            // Cancelling returns false and nothing is written.
            if (TryGetSavePath("Export Tracks to Shapefile",
                    "All Shapefiles (*.shp)|*.shp", out filename,baseName + ".shp"))
            {
                new ShapefileExportManager(tracks, Options, null).WriteFile(filename);
                return true;
            }

            return false;
        }
    }
}

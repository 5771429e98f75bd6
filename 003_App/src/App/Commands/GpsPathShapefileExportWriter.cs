/*
 * Exports a set of GPS/depth tracks to a shapefile. The caller supplies a default file name, the
 * tracks and the export options, and the view binds to ShapefileType to choose point or path
 * output. Run asks the user for a path and hands the tracks and options to ShapefileExporter.
 */
using System.Collections.Generic;
using LorroZo.FileHandling;
using LorroZo.FileHandling.Shapefile;
using LorroZo.Models;

namespace App.Commands {
    /// <summary>
    /// Shapefile export writer for GPS/depth tracks.
    /// </summary>
    public sealed class GpsPathShapefileExportWriter : RuleBase {

        private readonly IEnumerable<GPSDepthTrack> _gpsTracks;
        private readonly string _fileName;

        #region Constructor

        public GpsPathShapefileExportWriter(string selectedShapefileName, IEnumerable<GPSDepthTrack> track, ShapefileExportOptions option)
        {
            _gpsTracks = track;
            _fileName = selectedShapefileName;
            Options = option;
        }

        #endregion
        #region Properties
        
        public override string FormatDescription
        {
            get { return "Streams shapefiles"; }
        }
        
        public bool PointTypeSelected
        {
            //for setting the options checkbox
            get
            {
                return ShapefileType == ShapefileWriter.eShapefileType.Point;
            }
        }
        
        /// <summary>
        /// Choose track points or path
        /// This is used directly to bind to the radio check boxes in the view
        /// </summary>
        public ShapefileWriter.eShapefileType ShapefileType
        {
            get { return Options.ShapefileType; }
            // Writes straight into the Options object passed to the constructor, and raises
            // PointTypeSelected because that property is derived from this one.
            set
            {
                Options.ShapefileType = value;
                OnPropertyChanged("PointTypeSelected");
            }
        }

        public ShapefileExportOptions Options { get; }
        
        #endregion

        #region Functions
        public override bool Run()
        {
            string fileToSave;
            // The dialog is offered the given name plus .shp; if SaveFile returns false, nothing
            // is exported and Run returns false.
            if (SaveFile("Save Shapefile", " Shapefile (*.shp) | *.shp", out fileToSave, _fileName + ".shp"))
            {
                var shpWriter =new ShapefileExporter (_gpsTracks,Options,null);
                shpWriter.ExportData(fileToSave);
                return true;
            }
            return false;
        }
        #endregion

    }
}

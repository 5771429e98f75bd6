/*
 * Lets the user pick an image or overlay file and adds it to the current workspace as a background
 * image record. Plain bitmaps are placed inside the visible map area, and tiled imagery files take
 * their extent from the file. KML or KMZ ground overlays are merged into one extent and turned
 * into a tile cache on a worker thread behind a modal progress window. Each path inserts a
 * BackgroundImage through ImageRepository, reloads it by id and registers it with
 * WorkspaceManager; the bitmap and tiled-file paths also make it the active view. A KML or KMZ
 * import whose tile build does not report success deletes the record it inserted.
 */
using Microsoft.Win32;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Views;
using Point = LorroZo.Core.Geo.Geometry.Point;

internal sealed class OpenBackgroundImageCommand : ICommand
{

    public event EventHandler CanExecuteChanged;
    public bool CanExecute(object parameter)
    {
        return true;
    }

    /// <summary>
    /// File name
    /// </summary>
    private string GetUniqueName(string name)
    {
        // Builds a path in the workspace's Base Imagery folder; on a clash the loop retries with a
        // counter appended straight after the name, so with "chart" taken the next tries are
        // "chart1", "chart2" and so on up to "chart99".
        string fileName = WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\Base Imagery\" + name + ".LorroZoImagery";

        //Create unique fileName
        if (File.Exists(fileName) == true)
        {
            for (int i = 1; i < 100; i++)
            {
                fileName = WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\Base Imagery\" + name + i.ToString() + ".LorroZoImagery";
                if (File.Exists(fileName) == false) break;
            }
        }

        return fileName;
    }

    public void Execute(object parameter)
    {
        var dialog = new OpenFileDialog()
        {
            Filter = "Supported files|*.tif;*.tiff;*.jpg;*.jpeg;*.kml;*.kmz;*.gpkg;*.LorroZoImagery|GeoTiff, TIFF|*.tif;*.tiff|Jpeg|*.jpg;*.jpeg|GoogleEarth KML|*.kml|Kmz|*.kmz|Geopackage|*.gpkg|Imagery|*.LorroZoImagery",
            FilterIndex = 1,
            RestoreDirectory = true,
            Multiselect = false
        };

        // The extension decides the import path: KML and KMZ become ground overlays,
        // .LorroZoImagery files are added as tiled imagery, and anything else is loaded as an
        // ungeoreferenced bitmap.
        if (dialog.ShowDialog() == true)
        {
            if (string.Compare(Path.GetExtension(dialog.FileName).ToLower(), ".kml", true) == 0)
            {
                // The unique name is built from the file name with its extension, so "chart.kml"
                // gives "chart.kml.LorroZoImagery".
                LoadKml(GetUniqueName(Path.GetFileName(dialog.FileName)), dialog.FileName);
            }
            else if (Path.GetExtension(dialog.FileName).ToLower() == ".kmz")
            {
                LoadKmz(GetUniqueName(Path.GetFileName(dialog.FileName)), dialog.FileName);
            }
            else if (string.Equals(Path.GetExtension(dialog.FileName), ".LorroZoImagery", StringComparison.OrdinalIgnoreCase))
            {
                ImportImageFile(dialog.FileName);
            }
            else
            {
                BitmapImage bitmapImage;
                try
                {
                    // Any failure to load the bitmap is shown to the user, and the command ends
                    // before anything is written to the database.
                    bitmapImage = new BitmapImage(new Uri(dialog.FileName));
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage("Load Image", Path.GetFileName(dialog.FileName), ex.Message, null, false);
                    return;
                }
                // With no georeferencing, the extent is made up from the current map view and the
                // image's aspect ratio; it is null when either dimension is not positive.
                var visual = new BackgroundImage(bitmapImage,
                    GetExtentsForUntreferencedImage(bitmapImage.Width, bitmapImage.Height),
                    Path.GetFileNameWithoutExtension(dialog.FileName), dialog.FileName);


                ImageRepository SQLStorage = new ImageRepository(WorkspaceManager.Instance.DB);
                // Insert returns the new row id, and the record is loaded back by that id so the
                // asset that is registered and opened is the stored record.
                long id = SQLStorage.Insert(visual);
                NamedRecord image = SQLStorage.Load(id);

                WorkspaceManager.Instance.AddAsset(image);
                MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(image, true);
            }

        }
    }


    internal static void ImportImageFile(string file)
    {
        // Tiled imagery is not decoded here: the extent comes from ImageExtentReader, and the
        // record is stored with no bitmap and with Tiled set.
        ImageExtentReader extentReader = new ImageExtentReader(file);
        var visual = new BackgroundImage(null, extentReader.GetExtent(), Path.GetFileNameWithoutExtension(file), file) { Tiled = true };

        ImageRepository SQLStorage = new ImageRepository(WorkspaceManager.Instance.DB);
        long id = SQLStorage.Insert(visual);
        NamedRecord image = SQLStorage.Load(id);

        WorkspaceManager.Instance.AddAsset(image);
        MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(image, true);
    }


    #region KML

    /// <summary>
    /// Fallback used when KmlFile.Load does not give a Kml root: the whole file text is read and
    /// parsed again.
    /// </summary>
    private static KmlFile ReadKmlFromFile(string kmlFileName)
    {
        StreamReader reader = new StreamReader(kmlFileName);
        Parser parser = new Parser();
        parser.ParseString(reader.ReadToEnd(), false);
        return KmlFile.Create(parser.Root, true);
    }

    private void LoadKml(string name, string kmlFileName)
    {
        // FileShare.Read lets the fallback in ReadKmlFromFile open the same file for reading while
        // this stream is still open.
        FileStream stream = new FileStream(kmlFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            Kml kml = KmlFile.Load(stream).Root as Kml;

            if (kml == null)
            {
                var kmlFile = ReadKmlFromFile(kmlFileName);
                if (kmlFile != null) kml = kmlFile.Root as Kml;
            }

            if (kml != null) Import(name, kmlFileName, kml, null);

            else MessageBoxHelper.ShowMessage("Load Kml", "Load KML", "Could not read KML file '" + Path.GetFileName(kmlFileName) + "'. Check that the file is indeed a valid KML file.", null, false);
        }
        finally
        {
            stream.Dispose();
        }
    }

    private void LoadKmz(string name, string kmzFileName)
    {
        FileStream stream = new FileStream(kmzFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            // The archive's default KML document is used, and the KmzFile itself is passed on to
            // each GroundOverlayItem together with the overlay's icon reference.
            var kmz = KmzFile.Open(stream);
            Kml kml = kmz.GetDefaultKmlFile().Root as Kml;

            if (kml != null) Import(name, kmzFileName, kml, kmz);
            else MessageBoxHelper.ShowMessage("Load Kmz", "Load KMZ", "Could not read KMZ file '" + Path.GetFileName(kmzFileName) + "'. Check that the file is indeed a valid KMZ file.", null, false);
        }
        finally
        {
            // Import blocks until the tile build and its progress window are done, so the stream
            // is disposed only after the whole import has returned.
            stream.Dispose();
        }
    }

    private void Import(string name, string sourceFile, Kml kml, KmzFile kmz)
    {
        if (kml != null)
        {
            try
            {
                // Every ground overlay anywhere in the document is collected; a missing bound
                // makes .Value throw, which the catch below reports to the user before any record
                // is inserted.
                var imports = kml.Flatten().OfType<GroundOverlay>().Select(go =>
                        new GroundOverlayItem(sourceFile, go.Name, new GeographicExtent
                        {
                            MaxLatitude = go.Bounds.North.Value,
                            MinLatitude = go.Bounds.South.Value,
                            MaxLongitude = go.Bounds.East.Value,
                            MinLongitude = go.Bounds.West.Value
                        }, go.Icon.Href, kmz)).ToList();

                // Get main extent of layer
                GeographicExtent mainExtent = null;
                // The layer extent starts from the first overlay's extent and is unioned with each
                // of the rest; with no overlays it stays null.
                foreach (var import in imports)
                {
                    if (mainExtent == null) mainExtent = import.Extent();
                    else mainExtent = mainExtent.Union(import.Extent());

                }

                // The record's file path is the unique .LorroZoImagery name, not the source file,
                // while the display name comes from the source file.
                var visual = new BackgroundImage(null, mainExtent, Path.GetFileNameWithoutExtension(sourceFile), name) { Tiled = true };

                ImageRepository SQLStorage = new ImageRepository(WorkspaceManager.Instance.DB);
                // The record is inserted before the tiles are built so that it has an id; the id
                // is copied onto visual so the Delete below removes that same row.
                var id = SQLStorage.Insert(visual);
                visual.Id = id;

                // Arguments line up with ShowImportDialog's (path, name, imports): the unique
                // imagery path becomes the TileCacheBuilder path, and the source file only labels
                // the progress window.
                if (ShowImportDialog(name, sourceFile, imports))
                {
                    NamedRecord image = SQLStorage.Load(id);

                    WorkspaceManager.Instance.AddAsset(image);
                }
                else
                {
                    // A build that does not report success removes the row inserted above.
                    SQLStorage.Delete(new List<NamedRecord>() { visual });
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("Loading ground overlays", Path.GetFileName(sourceFile), ex.Message, null, false);
            }
        }
    }

    private bool ShowImportDialog(string path, string name, List<GroundOverlayItem> imports)
    {
        ((MainWindow2)System.Windows.Application.Current.MainWindow).BeginBusy();

        ProgressWindow progressWindow = new ProgressWindow();
        progressWindow.Owner = System.Windows.Application.Current.MainWindow;
        progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var progress = new ProgressReport()
        {
            TaskName = string.Format("Loading Ground Overlays from ({0})", Path.GetFileName(name)),
            OverallPercent = 0,
            ShowSubTasks = true
        };
        progressWindow.DataContext = progress;

        progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        progressWindow.Owner = System.Windows.Application.Current.MainWindow;

        // Created on the UI thread, so ProgressChanged and RunWorkerCompleted run there and may
        // touch progress and progressWindow directly, while DoWork runs on a pool thread.
        BackgroundWorker worker = new BackgroundWorker();
        worker.WorkerReportsProgress = true;
        worker.ProgressChanged += (o, e) =>
        {
            progress.OverallPercent = e.ProgressPercentage;
            progress.SubTaskPercent = (e.UserState as WorkspaceManager.ProgressInfo).GetProgressValue();
            progress.ProgressState = (e.UserState as WorkspaceManager.ProgressInfo).GetProgressState();
        };

        worker.DoWork += (o, a) =>
        {
            BackgroundWorker bg = o as BackgroundWorker;
            // TileCacheBuilder reports a percentage with a string state; this relay wraps both in
            // a ProgressInfo and re-reports them through the outer worker so they reach the UI
            // thread.
            ProgressChangedEventHandler innerWorkerProgressChanged = (x, y) =>
            {
                var info = new WorkspaceManager.ProgressInfo();
                info.SetProgressState((string)y.UserState);
                info.SetProgressValue(y.ProgressPercentage);
                bg.ReportProgress(y.ProgressPercentage, info);
            };
            new TileCacheBuilder(path, imports, innerWorkerProgressChanged).BuildTiles();
        };

        worker.RunWorkerCompleted += (o, a) =>
        {
            // On error the window is only closed; on success, setting DialogResult to true closes
            // the modal window and makes this method return true.
            if (a.Error != null)
            {
                ExceptionReporter.ReportException(a.Error);
                progressWindow.Close();
            }
            else
            {
                progressWindow.DialogResult = true;
            }

        };

        // The worker starts before ShowDialog, which blocks this method until the completion
        // handler closes the window.
        worker.RunWorkerAsync();

        progressWindow.ShowDialog();

        (System.Windows.Application.Current.MainWindow as MainWindow2).EndBusy();

        return progressWindow.DialogResult.Value;
    }

    #endregion 

    private GeographicExtent GetExtentsForUntreferencedImage(double width,double height)
    {
        if (width > 0 && height > 0)
        {
            double ar = width / height;
            GeographicExtent fromExtent = null;
            // Without a current view extent, a box from -1 to 1 degrees in both latitude and
            // longitude is used.
            if (MainViewModel.Instance.MasterViewViewModel.VisualProvider.Extent != null)
                fromExtent = MainViewModel.Instance.MasterViewViewModel.VisualProvider.Extent.Clone();
            else fromExtent = new GeographicExtent()
            {
                MinLatitude = -1,
                MinLongitude = -1,
                MaxLatitude = 1,
                MaxLongitude = 1
            };
            // The top-left corner sits a quarter of the way in from the north and west edges, and
            // the width spans half the longitude range: for latitudes 50..54 and longitudes 0..8,
            // nw is (53, 2) and ne is (53, 6).
            var nw = new Point(fromExtent.MaxLatitude - (fromExtent.MaxLatitude - fromExtent.MinLatitude) / 4, (fromExtent.MinLongitude + (fromExtent.MaxLongitude - fromExtent.MinLongitude) / 4));
            var ne = new Point(nw.Latitude, nw.Longitude + (fromExtent.MaxLongitude - fromExtent.MinLongitude) / 2);

            // Ground width along nw's latitude divided by width/height gives the image height in
            // metres; a 200 by 100 pixel image gets half its width as height.
            var height_in_m = DistanceCalculations.distance_point_to_point_metres(nw.Latitude, nw.Longitude, nw.Latitude, ne.Longitude) / ar;
            // The latitude at that distance from nw is used as the minimum latitude, so the placed
            // image keeps the bitmap's aspect ratio on the ground.
            var new_latitude = DistanceCalculations.latitude_at_distance_from_origin_metres(new Point(nw.Latitude, nw.Longitude), height_in_m);
            
            return new GeographicExtent()
            {
                MinLatitude = new_latitude,
                MinLongitude = nw.Longitude,
                MaxLatitude = nw.Latitude,
                MaxLongitude = ne.Longitude
            };
        
        }
        
        return null;
    }
}

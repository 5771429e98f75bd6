/*
 * Describes a background image placed on the map by geographic extent, with an opacity and a tiled
 * flag, and loads its content on first use. Image decodes a bitmap from the workspace folder and
 * records its pixel size; tiled images skip this. MBTiles opens a reader for files with the
 * .mbtiles extension. If that file is missing, it asks the user to locate it, saves the new path
 * through ImageRepository and opens that file instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models
{
    public class BackgroundImage : NamedRecord
    {
        /// <summary>
        /// Used when the image is already in memory. Id starts at 0 and the given ImageSource is
        /// kept, so Image returns it without reading from disk.
        /// </summary>
        public BackgroundImage(ImageSource image, GeographicExtent extent, string name, string original_filename)
        {
            Id = 0;
            Name = name;
            _original_filename = original_filename;
            _image = image;
            _extent = extent;
            _opacity = 1;
            _tiled = false;
        }

        /// <summary>
        /// Used for stored records. No image is held, so Image loads it from the workspace on first
        /// read unless tiled is true.
        /// </summary>
        public BackgroundImage(string name, string filename, GeographicExtent extent, long asset_id, bool tiled)
        {
            Id = asset_id;
            Name = name;
            _original_filename = filename;
            _extent = extent;
            _opacity = 1;
            _tiled = tiled;
        }

        private string _original_filename;
        public string OriginalFilename => _original_filename;

        private bool _tiled;
        public bool Tiled { 
            get {
                return _tiled;
            }

            set {
                _tiled = value;
                OnPropertyChanged("Tiled");
            }
        }

        /// <summary>
        /// Set as soon as the first qualifying MBTiles read starts and never cleared. A later read
        /// therefore neither opens the file again nor asks the user again, even if the first
        /// attempt left _mbtiles null.
        /// </summary>
        private bool _bln_is_changing_mbtiles;

        private ImageExtentReader _mbtiles;
        public ImageExtentReader MBTiles
        {
            get
            {
                // ToLower makes the extension match regardless of case, so .MBTILES also
                // qualifies. For any other extension the getter returns _mbtiles, which nothing
                // here sets, so it is null.
                if (System.IO.Path.GetExtension(this.OriginalFilename).ToLower() == ".mbtiles" && _mbtiles == null && !_bln_is_changing_mbtiles)
                {
                    _bln_is_changing_mbtiles = true;

                    if (File.Exists(this.OriginalFilename))
                    {
                        _mbtiles = new ImageExtentReader(OriginalFilename);
                        
                    }
                    else
                    {
                        MessageDialogViewModel vm = new MessageDialogViewModel();
                        vm.Message = String.Format("The file for the selected background image ({0}) was not found. Do you wish to locate this file?", OriginalFilename);
                        vm.Header = "File not found";
                        vm.ShowCancelButton = true;
                        vm.CloseButtonText = "Yes";
                        var dlg = new Views.MessageDialog()
                        {
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow,
                            DataContext = vm
                        };

                        // Only a true result goes on to the file picker. False or null leaves
                        // _mbtiles null.
                        if (dlg.ShowDialog() == true)
                        {
                            if (locate_mbtiles_file(this.OriginalFilename, out var str_new_file))
                            {
                                this._original_filename = str_new_file;
                                // The path on this object is changed before the object is handed
                                // to the repository update, so the update sees the located
                                // filename.
                                new ImageRepository(WorkspaceManager.Instance.DB).UpdateOriginalFilename(this);
                                _mbtiles = new ImageExtentReader(OriginalFilename);
                            }
                        }
                    }

                }

                return _mbtiles;
            }
        }

        /// <summary>
        /// Returns true with the chosen path, or false with an empty string if the user cancels or
        /// any exception is thrown; the exception is written to the console.
        /// </summary>
        public bool locate_mbtiles_file(string full_filename, out string new_filename)
        {
            // Create OpenFileDialog 
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                // The picker opens in the old file's folder, is filtered to the old file's
                // extension and has the old path filled in. For example, maps\area.mbtiles gives
                // the folder maps and the filter "Offline Map Cache|*.mbtiles".
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(full_filename);

                // Set filter for file extension and default file extension 
                dlg.Filter = string.Format("Offline Map Cache|*{0}", System.IO.Path.GetExtension(full_filename));

                // Set filter choice
                dlg.FilterIndex = 1;
                dlg.RestoreDirectory = true;

                // Single file
                dlg.Multiselect = false;
                dlg.FileName = full_filename;

                // Display OpenFileDialog by calling ShowDialog method 
                bool? result = dlg.ShowDialog();
                // Get the selected file name
                if (result == true)
                {
                    new_filename = dlg.FileName;
                    return true;
                }
            }catch(Exception ex)
            {
                Console.WriteLine(ex);
            }

            new_filename = string.Empty;
            return false;
        }

        /// <summary>
        /// Pixel size is only filled in when Image decodes a bitmap from disk. For an image given
        /// to the first constructor, or a tiled image, it stays 0 unless a caller sets it.
        /// </summary>
        private int _width_raw;
        public int PixelWidth { 
            get {
                return _width_raw;
            } 
            set {
                _width_raw = value;
            } 
        }

        private int _height_raw;
        public int PixelHeight{ 
            get {
                return _height_raw;
            }
            set {
                _height_raw = value;
            } 
        }

        /// <summary>
        /// Image source
        /// </summary>

        protected ImageSource _image;
        /// <summary>
        /// The setter ignores its value. A decode failure leaves _image null, so the next read
        /// tries to load again instead of caching the failure.
        /// </summary>
        public virtual ImageSource Image
        {
            get
            {
                if(_image == null && !this.Tiled)
                {
                    try
                    {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // OnLoad reads the whole file during EndInit. PixelWidth and PixelHeight
                        // are therefore ready on the next lines, and the file is not kept open
                        // afterwards.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;

                        string str_uri = null;
                        // With the marker filename and Id 42, the path is the workspace folder
                        // plus \Assets\42. With harbour.png, it is the workspace folder plus
                        // \Background Maps\harbour.png.
                        if (this.OriginalFilename == "sys_database")
                        {
                            str_uri = $@"{WorkspaceManager.Instance.CurrentWorkspaceDirectory}\Assets\{Id.ToString()}";
                        }
                        else
                        {
                            str_uri = WorkspaceManager.Instance.CurrentWorkspaceDirectory + @"\Background Maps\" + OriginalFilename;
                        }

                        bitmap.UriSource = new System.Uri(str_uri);
                        bitmap.EndInit();

                        PixelWidth = bitmap.PixelWidth;
                        PixelHeight = bitmap.PixelHeight;

                        _image = bitmap;
                    }
                    catch(Exception)
                    {
                        _image = null;
                    }
                }
                return _image;
            }
            set { }
        }
        
        /// <summary>
        /// Geographic extent
        /// </summary>
        private GeographicExtent _extent;
        public GeographicExtent Extent
        {
            get { return _extent; }
            set
            {
                _extent = value;
                OnPropertyChanged("Extent");
            }
        }

        /// <summary>
        /// Image opacity
        /// </summary>
        private double _opacity;
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }


    }
}

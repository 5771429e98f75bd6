using System;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using LorroZo.Core.Geo.Geometry;
using Views;

#nullable disable

public sealed class ExportImageViewModel : ViewModelBase
{
  private readonly IMapDocument _map;
  private GeographicExtent _extent;
  private RenderTargetBitmap _mapImage;
  private int _imageSizeDragged;
  private Color _backgroundColor = Colors.White;
  private Color _minorContourColor = Colors.Gray;
  private Color _majorContourColor = Color.FromArgb((byte) byte.MaxValue, (byte) 0, (byte) 44, (byte) 98);
  private Color _shorelineColor = Color.FromArgb((byte) byte.MaxValue, (byte) 48 /*0x30*/, (byte) 48 /*0x30*/, (byte) 48 /*0x30*/);
  private Color _labelColor = Colors.Black;
  private bool _showFrameAndScale = true;
  private bool _transparentBackground = true;
  private bool _generateKmlFile = true;
  private int _labelSize = 2;
  private int _contourThickness = 1;
  private int _imageSize = -1;

  public ExportImageViewModel(IMapDocument map) => this._map = map;

  /// <summary>
  /// A new command object is built on every read of this property.
  /// </summary>
  public ICommand ExportImage => new RelayCommand(new Action<object>(this.ExportImageCommand), new Predicate<object>(this.CanExportImage));

  public bool IsTrial => LicenseStatus.Instance.IsTrial;


  private void ExportImageCommand()
  {
    // Drops the old bitmap and forces a collection before rendering the full-size image, so the
    // previous bitmap's memory can be released first.
    this._mapImage = (RenderTargetBitmap) null;
    GC.Collect();
    GC.WaitForPendingFinalizers();
    this._mapImage = this.RenderMapImage(false);
    // On cancel or a failed save the method returns before DialogResult is set, so the dialog
    // stays open.
    if (!ExportImageViewModel.PromptAndSaveImage(this._map.Name, (BitmapSource) this._mapImage, this._extent, this.GenerateKMLFile))
      return;
    this.DialogResult = new bool?(true);
  }

  public static void SavePng(BitmapSource source, string filename)
  {
    PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(source));
    // FileMode.Create overwrites an existing file of the same name.
    using (FileStream fileStream = new FileStream(filename, FileMode.Create))
    {
      pngBitmapEncoder.Save((Stream) fileStream);
      fileStream.Flush();
      fileStream.Close();
    }
  }

  public static void SaveJpeg(BitmapSource source, string filename)
  {
    JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder()
    {
      QualityLevel = 90
    };
    jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(source));
    using (FileStream fileStream = new FileStream(filename, FileMode.Create))
    {
      jpegBitmapEncoder.Save((Stream) fileStream);
      fileStream.Flush();
      fileStream.Close();
    }
  }

  public static bool PromptAndSaveImage(
    string filename,
    BitmapSource bmp,
    GeographicExtent extent,
    bool isKml)
  {
    SaveFileDialog saveFileDialog = new SaveFileDialog();
    saveFileDialog.Filter = $"Press Graphics PNG image (*.{"png"})|*.{"png"}";
    saveFileDialog.FilterIndex = 1;
    saveFileDialog.RestoreDirectory = true;
    saveFileDialog.FileName = $"{filename} - Highlights.png";
    // A null result from ShowDialog counts as cancel.
    if (saveFileDialog.ShowDialog().GetValueOrDefault())
    {
      try
      {
        ExportImageViewModel.SavePng(bmp, saveFileDialog.FileName);
        return true;
      }
      catch (Exception ex)
      {
        // Any save error is reported and turned into a false result.
        ExceptionReporter.ReportException(ex);
      }
    }
    return false;
  }

  public bool NotTransparent => !this.TransparentBackground;

  public Color BackgroundColor
  {
    get => this._backgroundColor;
    set
    {
      this._backgroundColor = value;
      this.OnPropertyChanged("BackgroundColor");
      // Clearing MapImage discards the preview, and the next read renders a new one.
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public Color MinorContourColor
  {
    get => this._minorContourColor;
    set
    {
      this._minorContourColor = value;
      this.OnPropertyChanged(nameof (MinorContourColor));
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public Color MajorContourColor
  {
    get => this._majorContourColor;
    set
    {
      this._majorContourColor = value;
      this.OnPropertyChanged(nameof (MajorContourColor));
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public Color ShorelineColor
  {
    get => this._shorelineColor;
    set
    {
      this._shorelineColor = value;
      this.OnPropertyChanged("ShorelineColor");
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public Color LabelColor
  {
    get => this._labelColor;
    set
    {
      this._labelColor = value;
      this.OnPropertyChanged(nameof (LabelColor));
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public RenderTargetBitmap MapImage
  {
    get
    {
      // Rendered lazily as a preview on the first read after being cleared.
      if (this._mapImage == null)
        this._mapImage = this.RenderMapImage(true);
      return this._mapImage;
    }
    set
    {
      this._mapImage = value;
      // Only clearing forces a collection, to free the old bitmap at once.
      if (value == null)
      {
        GC.Collect();
        GC.WaitForPendingFinalizers();
      }
      this.OnPropertyChanged(nameof (MapImage));
    }
  }

  private RenderTargetBitmap RenderMapImage(bool preview)
  {
    return null;
  }

  public bool ShowFrameAndScale
  {
    get => this._showFrameAndScale;
    set
    {
      this._showFrameAndScale = value;
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public bool TransparentBackground
  {
    get => this._transparentBackground;
    set
    {
      this._transparentBackground = value;
      this.MapImage = (RenderTargetBitmap) null;
      this.OnPropertyChanged(nameof (TransparentBackground));
    }
  }

  public bool GenerateKMLFile
  {
    get => this._generateKmlFile;
    set
    {
      this._generateKmlFile = value;
      this.OnPropertyChanged(nameof (GenerateKMLFile));
    }
  }

  public int LabelSize
  {
    get => this._labelSize;
    set
    {
      this._labelSize = value;
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public int ContourThickness
  {
    get => this._contourThickness;
    set
    {
      this._contourThickness = value;
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public int ImageSizeDragged
  {
    get => this._imageSizeDragged;
    set
    {
      this._imageSizeDragged = value;
      this.OnPropertyChanged(nameof (ImageSizeDragged));
    }
  }

  public int ImageSize
  {
    get
    {
      // -1 means not yet computed. The default is 2000 divided by the square root of the cell
      // count, at least 1. A 100 x 100 grid gives 20, and a 500 x 400 grid gives 2000 / 447 = 4. A
      // grid with no cells makes the integer divisor zero and throws.
      if (this._imageSize == -1)
        this._imageSize = Math.Max(1, 2000 / (int) Math.Sqrt((double) (this._map.Model.DepthGrid.Width * this._map.Model.DepthGrid.Height)));
      return this._imageSize;
    }
    set
    {
      // Values outside 1 to MaxImageSize are dropped silently, with no change notification.
      if (value < 1 || value > this.MaxImageSize)
        return;
      this._imageSize = value;
      this.MapImage = (RenderTargetBitmap) null;
    }
  }

  public string ImageSizeString
  {
    get
    {
      return string.Format("{0} x {1}", (object) this.ImageWidthPixels, (object) this.ImageHeightPixels);
    }
  }

  /// <summary>
  /// Pixels per side are cells times ImageSizeDragged, so 300 cells at 5 gives 1500.
  /// </summary>
  public int ImageWidthPixels => this.ImageSizeDragged * this._map.Model.DepthGrid.Width;

  public int ImageHeightPixels => this.ImageSizeDragged * this._map.Model.DepthGrid.Height;

  public int MaxImageSize
  {
    get
    {
      // The upper bound is 8000 over the square root of the cell count, rounded up and at least 1.
      // A 100 x 100 grid gives 80, and 500 x 400 gives ceil(17.89) = 18.
      return Math.Max(1, (int) Math.Ceiling(8000.0 / Math.Sqrt((double) (this._map.Model.DepthGrid.Width * this._map.Model.DepthGrid.Height))));
    }
  }

  private void ExportImageCommand(object param) => this.ExportImageCommand();

  /// <summary>
  /// Export is disabled while the licence is a trial.
  /// </summary>
  private bool CanExportImage(object arg) => !this.IsTrial;
}

/*
 * Bundles several independent helpers for a desktop app. RecordSettings is a plain record of
 * accessor pairs that sorts by its number, RelayCommand2 forwards WPF command calls to delegates,
 * and RotationManipulator accumulates quaternion rotations into a matrix. ResolutionViewModel
 * turns a base size and a chosen scale from a fixed table into an output pixel size, plus a brush
 * that flags oversized results. SonarProfileFactory picks a recorder class from a sonar type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;
using LorroZo.Models;
using LorroZo.UserControls;
using Views;
using Point = LorroZo.Core.Geo.Geometry.Point;

#nullable disable

public sealed class RecordSettings : IComparable
{
  private int _number;
  private int _rank;

  private long _offset;

  private int _width;

  private int _height;
  private double _latitude;
  private double _longitude;

  private long _ticks;
  private int _level;
  private string _title;

  public RecordSettings()
  {
  }

  public int GetNumber() => _number;

  public void SetNumber(int value) => _number = value;

  public int GetRank() => _rank;

  public void SetRank(int value) => _rank = value;

  public long GetOffset() => _offset;

  public void SetOffset(long value) => _offset = value;

  public int GetWidth() => _width;

  public void SetWidth(int value) => _width = value;

  public int GetHeight() => _height;

  public void SetHeight(int value) => _height = value;

  public double GetLatitude() => _latitude;

  public void SetLatitude(double value) => _latitude = value;

  public double GetLongitude() => _longitude;

  public void SetLongitude(double value) => _longitude = value;

  public long GetTicks() => _ticks;

  public void SetTicks(long value) => _ticks = value;

  public int GetLevel() => _level;

  public void SetLevel(int value) => _level = value;

  /// <summary>
  /// Orders records by number alone. The argument must be a RecordSettings: for null or another
  /// type the as-cast gives null and the call throws.
  /// </summary>
  public int CompareTo(object obj) => GetNumber().CompareTo((obj as RecordSettings).GetNumber());

  public string GetTitle() => _title;

  public void SetTitle(string value) => _title = value;

  public override string ToString()
  {
    // Joins the fields with commas in declaration order, with the number written a second time
    // before the title.
    return $"{GetNumber()},{GetRank()},{GetOffset()},{GetWidth()},{GetHeight()},{GetLatitude()},{GetLongitude()},{GetTicks()},{GetLevel()},{GetNumber()},{GetTitle()}";
  }
}

/// <summary>
/// Execute Command Pattern
/// </summary>
public sealed class RelayCommand2 : ICommand
{
  private readonly Predicate<object> _canExecute;
  private readonly Action<object> _execute;

  /// <summary>
  /// Command Constructor
  /// </summary>
  /// <param name="execute"></param>
  public RelayCommand2(Action<object> execute)
      : this(execute, (Predicate<object>) null)
  {
  }

  /// <summary>
  /// Execute Command Constructor
  /// </summary>
  /// <param name="execute"></param>
  /// <param name="canExecute"></param>
  public RelayCommand2(Action<object> execute, Predicate<object> canExecute)
  {
    this._execute = execute;
    this._canExecute = canExecute;
  }

  /// <summary>
  /// Hooks WPF's global RequerySuggested, so bound controls re-check CanExecute whenever the
  /// command manager requeries, with no manual raise.
  /// </summary>
  public event EventHandler CanExecuteChanged
  {
    add => CommandManager.RequerySuggested += value;
    remove => CommandManager.RequerySuggested -= value;
  }

  public bool CanExecute(object parameter)
  {
    // With no predicate the command is always enabled.
    return this._canExecute == null || this._canExecute(parameter);
  }

  public void Execute(object parameter) => this._execute(parameter);
}

public sealed class RotationManipulator : ManipulatorBase
{
  private SharpDX.Quaternion _rotation;
  private float _distance;
  private SharpDX.Matrix _transform;

  public SharpDX.Matrix GetTransform() => _transform;

  private void SetTransform(SharpDX.Matrix value) => _transform = value;

  /// <inheritdoc />
  public override void Initialize(SharpDX.Vector3 origin, SharpDX.Vector3 unprojectedOrginFar, SharpDX.Vector3 direction)
  {
    base.Initialize(origin, unprojectedOrginFar, direction);
    // Starting each gesture from identity discards rotation left over from any earlier gesture.
    this._rotation = SharpDX.Quaternion.Identity;
    this._distance = (origin - unprojectedOrginFar).Length();
    this.UpdateTransform();
  }

  /// <summary>
  /// Rebuilt after every rotation change so GetTransform always matches the accumulated quaternion.
  /// </summary>
  private void UpdateTransform() => this.SetTransform(SharpDX.Matrix.RotationQuaternion(this._rotation));

  protected override void ApplyRotation(SharpDX.Quaternion quat)
  {
    // Composes the incoming rotation onto the running total instead of replacing it, so successive
    // calls build up.
    this._rotation *= quat;
    this.UpdateTransform();
  }
}

public sealed class MoveDragHandler : DefaultDragHandler
{
  /// <inheritdoc />
  public override void StartDrag(IDragInfo dragInfo)
  {
    // Overrides without calling the base, so starting a drag only sets the allowed effect to Move.
    dragInfo.Effects = DragDropEffects.Move;
  }
}

public sealed class ResolutionViewModel : ViewModelBase2
{
  /// <summary>
  /// Shared by all instances. The warning and danger brushes are half-transparent so the content
  /// behind stays visible.
  /// </summary>
  private static readonly Brush NormalBrush;
  private static readonly Brush WarningBrush;
  private static readonly Brush DangerBrush;
  private int _dangerSize;
  private int _warningSize;
  private readonly double[] _ppmValues = new double[9]
  {
    0.5,
    1.0,
    2.0,
    3.0,
    4.0,
    5.0,
    10.0,
    15.0,
    20.0
  };
  private Size _size;
  private int _ppmIndex;



  static ResolutionViewModel()
  {
    // Define the Brush
    ResolutionViewModel.NormalBrush = (Brush) new SolidColorBrush(System.Windows.Media.Colors.WhiteSmoke);
    SolidColorBrush instance1 = new SolidColorBrush();
    instance1.Color = System.Windows.Media.Colors.Orange;
    instance1.Opacity = 0.5;
    ResolutionViewModel.WarningBrush = (Brush) instance1;
    SolidColorBrush instance2 = new SolidColorBrush();
    instance2.Color = System.Windows.Media.Colors.Red;
    instance2.Opacity = 0.5;
    ResolutionViewModel.DangerBrush = (Brush) instance2;
  }

  /// <summary>
  /// The thresholds default to int.MaxValue, so the size brush stays normal unless the larger side
  /// reaches exactly that value.
  /// </summary>
  public ResolutionViewModel(Size size, int maxWarningPixels = 2147483647, int maxDangerPixels = 2147483647)
  {
    this._size = size;
    this._dangerSize = maxDangerPixels;
    this._warningSize = maxWarningPixels;
  }

  public int DangerSize
  {
    get => this._dangerSize;
    set
    {
      this._dangerSize = value;
      this.RaisePropertyChangedEvent(nameof (DangerSize));
    }
  }

  public int WarningSize
  {
    get => this._warningSize;
    set
    {
      this._warningSize = value;
      this.RaisePropertyChangedEvent(nameof (WarningSize));
    }
  }

  public Brush SizeWarningColour
  {
    get
    {
      // Compares the larger output side, with danger checked first. Example: size 1000x500 at PPM
      // 4 gives 4000, so with warning 2048 and danger 4096 the warning brush is returned.
      if (Math.Max(this.ImageWidth, this.ImageHeight) >= this._dangerSize)
        return ResolutionViewModel.DangerBrush;
      return Math.Max(this.ImageWidth, this.ImageHeight) >= this._warningSize ? ResolutionViewModel.WarningBrush : ResolutionViewModel.NormalBrush;
    }
  }

  /// <summary>
  /// Highest valid index, 8 for the nine-entry table, for binding a slider's upper bound.
  /// </summary>
  public int MaxPPMIndex => this._ppmValues.Length - 1;

  public int PPMIndex
  {
    get => this._ppmIndex;
    set
    {
      // Out-of-range values are ignored silently, leaving the index and all dependants unchanged.
      if (value < 0 || value >= this._ppmValues.Length)
        return;
      this._ppmIndex = value;
      // Announces the dependent read-only properties so bindings refresh. ImageHeight is not in
      // this list.
      this.RaisePropertyChangedEvent("PPM");
      this.RaisePropertyChangedEvent("SizeWarningColour");
      this.RaisePropertyChangedEvent("ImageWidth");
      this.RaisePropertyChangedEvent("ImageSizeString");
    }
  }

  public double PPM
  {
    get => this._ppmValues[this.PPMIndex];
    set
    {
      // Matches by exact double equality against the table. Example: setting 3.0 finds index 3 and
      // goes through PPMIndex.
      for (int index = 0; index < this._ppmValues.Length; ++index)
      {
        if (this._ppmValues[index] == value)
        {
          this.PPMIndex = index;
          return;
        }
      }
      // Any value not in the table, such as 2.5, throws rather than being rounded.
      throw new Exception($"{value} is not a set PPM value");
    }
  }

  /// <summary>
  /// The cast truncates toward zero. Example: width 101 at PPM 0.5 gives 50.5, which becomes 50.
  /// </summary>
  public int ImageWidth => (int) (this.PPM * this._size.Width);

  public int ImageHeight => (int) (this.PPM * this._size.Height);

  public string ImageSizeString
  {
    get => string.Format("{0} x {1}", (object) this.ImageWidth, (object) this.ImageHeight);
  }
}

internal static class SonarProfileFactory
{
  public static SonarRecorder Create(eSonarType sonarType)
  {
    // Only dIndividual gets a SonarChannelSplitter. Every other type gets a plain SonarRecorder
    // built with the same argument.
    return sonarType == eSonarType.dIndividual 
    ? new SonarChannelSplitter(sonarType) : new SonarRecorder(sonarType);
  }
}

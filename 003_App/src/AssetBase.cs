using System;

/// <summary>
/// A dated item attached to a waypoint or a track: a note or a photo.
/// </summary>
public abstract class AssetBase : ViewModelBase2, ICloneable
{
  private long _id;
  private DateTimeOffset _time;

  public abstract object Clone();

  protected AssetBase()
  {
  }

  public long Id
  {
    get => this._id;
    internal set => this._id = value;
  }

  public DateTimeOffset Time
  {
    get => this._time;
    set
    {
      this._time = value;
      this.OnPropertyChanged(nameof (Time));
    }
  }
}

#nullable disable

/// <summary>
/// One band of a depth histogram: its lower and upper depth (centimetres) and the volume and area
/// summed into it.
/// </summary>
public sealed class DepthBand
{
  private readonly double _minDepth;
  private readonly double _maxDepth;
  private double _volume;
  private double _area;

  public DepthBand(double minDepth, double maxDepth)
  {
    this._minDepth = minDepth;
    this._maxDepth = maxDepth;
  }

  public double GetMinDepth() => this._minDepth;

  public double GetMaxDepth() => this._maxDepth;

  public double GetVolume() => this._volume;

  public void SetVolume(double value) => this._volume = value;

  public double GetArea() => this._area;

  public void SetArea(double value) => this._area = value;
}

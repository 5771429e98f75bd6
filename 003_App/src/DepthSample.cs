/*
 * Represents a geographic point with a measured depth, an ordering index, an offset and optional
 * stored hardness values for each bottom type. Keel and water-level corrections and the hardness
 * layers come from the owning track, so Track must be set before adjusted depth or hardness is
 * read. Both copy paths give the new sample its own hardness array, and sorting looks only at the
 * order value.
 */
using System;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

public sealed class DepthSample : Point, IComparable, ICloneable
{
    long _Id;
    /// <summary>
    /// Stored hardness, indexed by the eBottomType value cast to int; stays null until the first
    /// SetStoredHardness call.
    /// </summary>
    float[] hardness;
    GPSDepthTrack _Track;
    double _Depth;
    int _Offset;
    int _Order;

    public DepthSample(long id = 0) : base(0, 0)
    {
        Id = id;
    }

    public DepthSample(DepthSample source, GPSDepthTrack track) : base(0, 0)
    {
        Id = source.Id;
        Track = track;
        Latitude = source.Latitude;
        Longitude = source.Longitude;
        SetDepth(source.GetDepth());
        SetOrder(source.GetOrder());
        SetOffset(source.GetOffset());
        // Cloning gives the new sample its own array, so later writes to either sample do not
        // affect the other; a null array stays null.
        hardness = (float[])source.hardness?.Clone();
    }

    public GPSDepthTrack Track { get => _Track; set => _Track = value; }
    public long Id { get => this._Id; set => this._Id = value; }

    #region Comparison            

    public double GetDepth()
    {
        return this._Depth;
    }

    public void SetDepth(double value)
    {
        this._Depth = value;
    }

    #region Inheritance overrides

    /// <summary>
    /// Equality is exact on latitude, longitude and depth only; id, order, offset and track are
    /// ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
        DepthSample other = obj as DepthSample;

        if (other == null)
        {
            return false;
        }

        return this.Latitude == other.Latitude &&
               this.Longitude == other.Longitude &&
               this.GetDepth() == other.GetDepth();

    }

    

    #endregion
    #endregion


    public double GetAdjustedDepth()
    {
        // For example, depth 500, keel offset 30, offset 10 and water-level offset 5 give 500 + 30
        // - 10 + 5 = 525.
        return GetDepth() + GetKeelOffset() - GetOffset() + GetWaterLevelOffset();
    }

    public int GetOffset()
    {
        return this._Offset;
    }

    public void SetOffset(int value)
    {
        this._Offset = value;
    }

    public double GetKeelOffset()
    {
        return Track.KeelOffset_cm;
    }

    public float GetWaterLevelOffset()
    {
        return Track.WaterLevelOffset_cm;
    }

    public int GetOrder()
    {
        return this._Order;
    }

    public void SetOrder(int value)
    {
        this._Order = value;
    }

    public override string ToString()
    {
        return CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Latitude) + StringTable.Lookup(303935941) + CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Longitude);
    }

    //these are both static, they create prototypical values
    //for comparison operators
    public static DepthSample CreateMin()
    {
        DepthSample min = new DepthSample {Latitude = double.MinValue, Longitude=double.MinValue};
        min.SetDepth(double.MinValue);
        return min;
    }

    public static DepthSample CreateMax()
    {
        DepthSample max = new DepthSample { Latitude = double.MaxValue, Longitude = double.MaxValue };
        max.SetDepth(double.MaxValue);
        return max;
    }

    public float GetHardness(eBottomType hardnesstype)
    {
        // The value -100001 is returned whenever no hardness can be produced: no hardness manager
        // or no hardness data, no stored value, no layer, or no adjusted result.
        if (Track.hardness_manager?.HasHardness != true)
        {
            return -100001;
        }

        var hardness = GetStoredHardness(hardnesstype);

        if (hardness == -1)
        {
            return -100001;
        }

        // The layer adjusts the stored value using this sample's raw depth; a null layer makes the
        // result null.
        var interpolatedHardness = Track.hardness_manager.HardnessLayers[hardnesstype]?.AdjustValue(hardness, GetDepth(), true);
        if (interpolatedHardness.HasValue)
        {
            return (float)interpolatedHardness.Value;
        }
        return -100001;
    }
    
    public float GetStoredHardness(eBottomType type)
    {
        if (hardness == null)
            return -1;

        // Zero and negative stored values are reported as -1, the same as when no array exists.
        return hardness[(int)type] > 0 ? hardness[(int)type] : -1;
    }

    public void SetStoredHardness(eBottomType type, float value)
    {
        if (hardness == null)
            hardness = new float[Enum.GetNames(typeof(eBottomType)).Length];

        hardness[(int)type] = value;
    }

    public DepthSample Copy()
    {
        var newCopy = new DepthSample
        {
            Id = Id,
            Latitude = Latitude,
            Longitude = Longitude
        };

        newCopy.SetDepth(GetDepth());
        newCopy.SetOrder(GetOrder());
        newCopy.SetOffset(GetOffset());
        newCopy.Track = Track;

        // Each slot is copied through SetStoredHardness, which gives the copy its own new array;
        // zero slots are copied too.
        if (hardness is float[] h)
        {
            for (int i = 0; i < h.Length; i++)
            {
                newCopy.SetStoredHardness((eBottomType) i, h[i]);
            }
        }

        return newCopy;
    }

    object ICloneable.Clone()
    {
        return Copy();
    }

    bool FixedEqual(double a, double b)
    {
        // Differences under 0.0000001 count as equal.
        return Math.Abs(a - b) < 0.0000001;
    }

    public bool IsSameAs(DepthSample other)
    {
        if (other == null) return false;
        // Unlike Equals, coordinates get a small tolerance, while depth is still compared exactly
        // and order must also match.
        return FixedEqual(Latitude, other.Latitude) && FixedEqual(Longitude, other.Longitude) && GetDepth() == other.GetDepth() && GetOrder() == other.GetOrder();
    }

    public int CompareTo(object obj)
    {
        // Only the order is compared, so a sort puts samples in ascending order.
        return GetOrder().CompareTo((obj as DepthSample).GetOrder());
    }
}

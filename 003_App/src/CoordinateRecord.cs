/*
 * Stores a latitude/longitude pair with an order number and an Id. Sorting compares only the order
 * number, while equality compares latitude, longitude and order but ignores Id. The two setters
 * keep the old value when Point rejects the new one. A clone gets Id 0.
 */
using LorroZo.Core.Geo.Geometry;
using System;

public sealed class CoordinateRecord : IComparable, ICloneable
{
    private long id;
    private int order;
    private double latitude;
    private double longitude;

    public CoordinateRecord() { }

    /// <summary>
    /// The constructor stores its coordinates without the validity checks the setters apply.
    /// </summary>
    public CoordinateRecord(double latitude, double longitude, int GPSNumber)
    {
        this.latitude = latitude;
        this.longitude = longitude;
        this.order = GPSNumber;
    }

    public long Id {
        get { return this.id; }
        internal set { this.id = value;}
    }

    public int GetOrder()
    {
        return this.order;
    }

    public void SetOrder(int a)
    {
        this.order = a;
    }

    public double GetLatitude()
    {
        return this.latitude;
    }

    public void SetLatitude(double a)
    {
        // An invalid latitude is dropped without any error, so the previous value remains.
        if (Point.ValidLatitude(a))
            this.latitude = a;
    }

    public double GetLongitude()
    {
        return this.longitude;
    }

    public void SetLongitude(double a)
    {
        if (Point.ValidLongitude(a))
            this.longitude = a;
    }

    public object Clone()
    {
        var clone = new CoordinateRecord(this.GetLatitude(), this.GetLongitude(), this.GetOrder());
        // Id 0 marks the copy as separate from the stored source. Because Equals ignores Id, the
        // copy still equals the source.
        clone.Id = 0;
        return clone;
    }

    public override bool Equals(object obj)
    {
        var a = obj as CoordinateRecord;
        return a != null && this.GetLatitude() == a.GetLatitude() && this.GetLongitude() == a.GetLongitude() && this.GetOrder() == a.GetOrder();
    }

    public int CompareTo(object obj)
    {
        var a = obj as CoordinateRecord;
        // Records sort in ascending order number, for example 1, 2, 5, whatever their coordinates.
        return this.GetOrder().CompareTo(a.GetOrder());
    }
}

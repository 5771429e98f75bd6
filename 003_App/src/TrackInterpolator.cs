using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using LorroZo;
using LorroZo.Core.Geo.Operations;
using LorroZo.FileHandling;
using LorroZo.Models;
using LorroZo.Models.Mosaic;
using LorroZo.Models.ProjectLayers;

public sealed class TrackInterpolator
{
	private readonly GPSSounderProfile _profile;
	private List<IndexedValue<Vector[]>> directions;
	private List<IndexedValue<double>> depths;
	private List<IndexedValue<Point>> points;
	private List<IndexedValue<double>> turnRates;
	private bool useSmoothPositions = true;
	private List<IndexedValue<double>> headings;

	public bool PreferHeadings;

	/// <summary>
	/// Builds positions, headings and depths of a track, each keyed
	/// by the sounding time in milliseconds and ordered by time.
	/// </summary>
	public TrackInterpolator(List<DepthSample> list, List<Tuple<int, float>> psbeAngles, List<Tuple<int, LorroZo.Core.Geo.Geometry.Point>> gpsExtension, GPSSounderProfile profile, bool preferHeadings=true)
	{
		_profile = profile;
		PreferHeadings = preferHeadings;
		// construct headings
		builTide(psbeAngles);

		// build positions
		if(gpsExtension != null && gpsExtension.Count > 10)
			build(gpsExtension);
		else
			build(list);

		// build depths
		BuilDepthCorrections(list);
	}

	internal List<IndexedValue<double>> GetHeadings()
	{
		return headings;
	}

	private void SetHeadings(List<IndexedValue<double>> value)
	{
		headings = value;
	}

	private List<IndexedValue<Vector[]>> GetDirections()
	{
		return directions ?? (directions = new List<IndexedValue<Vector[]>>());
	}
	private List<IndexedValue<double>> GetDepths()
	{
		return depths ?? (depths = new List<IndexedValue<double>>());
	}
	private List<IndexedValue<double>> GetTurnRates()
	{
		return turnRates ?? (turnRates = new List<IndexedValue<double>>());
	}
	internal List<IndexedValue<Point>> GetPositionSeries()
	{
		return points ?? (points = new List<IndexedValue<Point>>());
	}

	private void build(List<Tuple<int, LorroZo.Core.Geo.Geometry.Point>> list)
	{
		foreach(var ext in list)
		{
			GetPositionSeries().Add(new IndexedValue<Point>(ext.Item1, new Point(ext.Item2.Longitude, ext.Item2.Latitude)));
		}
		// Positions from the external GPS list are joined by straight lines in GetPointAt instead
		// of the Bezier curves.
		useSmoothPositions = false;
	}

	// this will build the positions from the smoothed samples
	private void build(List<DepthSample> list)
	{
		// Positions are smoothed, then filtered, then fitted with Bezier control points; right and
		// left hold one control point per point so each gap gets its own cubic.
		var smoothList = PointSimplifier.Simplify(TrackSmoother2.Smooth(list, 0.3), 1.5);
		var points = smoothList.Select(p => new Point(p.Longitude, p.Latitude)).ToList();

		BezierPath bezier = new BezierPath();
		List<Point> right, left;
		bezier.ComputeSplitControlPoints(points, 0.3, out right, out left);

		int ghostHeadingStep = -50000;
		double ghostLat = 0.0;
		double ghostLon = 0.0;

		for(var i = 0; i < smoothList.Count; i++)
		{
			GetPositionSeries().Add(new IndexedValue<Point>(smoothList[i].GetOrder(), points[i]));

			if(i < smoothList.Count - 1)
			{
				GetDirections().Add(
					new IndexedValue<Vector[]>(
						smoothList[i].GetOrder(), BezierPath.ToPolynomialCoefficients(points[i], right[i], left[i], points[i + 1])
					));
			}
			// Speed samples are taken no closer than 10 000 ms apart. The start value of -50000
			// makes the first sample always pass, and i > 0 skips it because there is no earlier
			// point to measure from.
			if(smoothList[i].GetOrder() - ghostHeadingStep > 10000)
			{
				var current = smoothList[i];
				if(i > 0)
				{
					var distance1 = DistanceCalculations.distance_point_to_point_metres(
						ghostLat,
						ghostLon,
						current.Latitude,
						current.Longitude
					);
					// Each entry is speed in metres per second keyed at the midpoint time of the
					// two samples. Example: 200 m between times 0 and 20 000 gives 10 at key 10
					// 000.
					GetTurnRates().Add(new IndexedValue<double>(
						(ghostHeadingStep + current.GetOrder()) / 2
					, (distance1 / ((current.GetOrder() - ghostHeadingStep) / 1000.0)))
					);
				}
				ghostHeadingStep = current.GetOrder();
				ghostLat = current.Latitude;
				ghostLon = current.Longitude;
			}
		}
	}

	private void builTide(List<Tuple<int, float>> psbeAngles)
	{
		SetHeadings(new List<IndexedValue<double>>());
		foreach(var element in psbeAngles)
		{
			GetHeadings().Add(new IndexedValue<double>(element.Item1, (double)LorroZo.Core.Utils.MathUtils.to_degrees(element.Item2)));
		}
	}

	private void BuilDepthCorrections(List<DepthSample> list)
	{
		List<IndexedValue<double>> elements = new List<IndexedValue<double>>();
		foreach(var element in list)
		{
			elements.Add(new IndexedValue<double>(element.GetOrder(), element.GetDepth()));
		}
		// always apply smoothening to best results
		depths = SeriesSmoother.Trend(elements, 3);
	}

	/// <summary>
	/// Returns how many neighbours were found: 0 when the list is empty, 1 when time is before the
	/// first key, after the last or exactly on a key (left holds that element), 2 when time falls
	/// strictly between two keys. The list must be sorted by key for the binary search to hold.
	/// </summary>
	private int GetPointsIndex<T>(List<IndexedValue<T>> elements, int time, out IndexedValue<T> left, out IndexedValue<T> right, out int centerIndex)
	{
		int result;

		if(elements.Count == 0)
		{
			left = new IndexedValue<T>(time);
			right = new IndexedValue<T>(time);
			centerIndex = -1;
			result = 0;
		}
		else if(time < elements[0].GetIndex())
		{
			left = elements[0];
			right = new IndexedValue<T>(time);
			// Before the first key the left neighbour is element 0, so callers clamp to the first
			// value instead of extrapolating.
			centerIndex = 0;
			result = 1;
		}
		else if(time > elements[elements.Count - 1].GetIndex())
		{
			centerIndex = elements.Count - 1;
			left = elements[centerIndex];
			right = new IndexedValue<T>(time);
			result = 1;
		}
		else
		{
			// BinarySearch compares only the key through IndexedValue.CompareTo, so a probe built
			// with just a time is enough.
			int index = elements.BinarySearch(new IndexedValue<T>(time));
			if(index < 0)
			{
				// The complement of a negative result is the insertion point, so index is the
				// first element after time and index - 1 the last one before it; both exist
				// because the range checks above ruled out the ends.
				index = ~index;
				centerIndex = index - 1;
				left = elements[centerIndex];
				right = elements[index];
				result = 2;
			}
			else
			{
				centerIndex = index;
				left = elements[index];
				right = new IndexedValue<T>(time);
				result = 1;
			}
		}
		return result;
	}

	private double InterpolateHeading(double v1, double v2, int x1, int x2, int xp)
	{
		// Equal keys would divide by zero, so the average of the two values is used.
		if(x2 - x1 == 0)
			return (v1 + v2) / 2;
		else
			return v1 + (((xp - x1) / (double)(x2 - x1)) * (v2 - v1));
	}

	private Point InterpolateHeading(Point v1, Point v2, int x1, int x2, int xp)
	{
		if(x2 - x1 == 0)
			return new Point() { X = (v1.X + v2.X) / 2, Y = (v1.Y + v2.Y) / 2 };
		var param = (xp - x1) / (double)(x2 - x1);
		var result = new Point()
		{
			X = v1.X + ((v2.X - v1.X) * param),
			Y = v1.Y + ((v2.Y - v1.Y) * param)
		};
		return result;
	}

	private double GetValue(List<IndexedValue<double>> points, int time)
	{
		IndexedValue<double> leftPoint, rightPoint;
		int centerIndex;
		int result = this.GetPointsIndex(points, time, out leftPoint, out rightPoint, out centerIndex);

		if(result == 1)
		{
			return leftPoint.GetValue();
		}
		else if(result == 2)
		{
			return InterpolateHeading(leftPoint.GetValue(), rightPoint.GetValue(), leftPoint.GetIndex(), rightPoint.GetIndex(), time);
		}
		// An empty list gives 0 rather than an error.
		return 0;

	}

	public double GetDepthAt(int time)
	{
		if(GetDepths() != null)
			return GetValue(GetDepths(), time);
		else
			return 0;
	}

	public LorroZo.Core.Geo.Geometry.Point GetPointAt(int time)
	{
		if(useSmoothPositions)
			return GetPointFromPositions(time);
		IndexedValue<Point> leftPoint, rightPoint;
		int index;
		int result = this.GetPointsIndex(GetPositionSeries(), time, out leftPoint, out rightPoint, out index);
		if(result == 1)
		{
			// Positions are stored with X as longitude and Y as latitude; the geo Point takes
			// latitude first.
			return new LorroZo.Core.Geo.Geometry.Point(leftPoint.GetValue().Y, leftPoint.GetValue().X);
		}
		else if(result == 2)
		{
			var param = (double)(time - leftPoint.GetIndex()) / (rightPoint.GetIndex() - leftPoint.GetIndex());
			var point = new Point()
			{
				X = leftPoint.GetValue().X + (((rightPoint.GetValue().X - leftPoint.GetValue().X) * param)),
				Y = leftPoint.GetValue().Y + ((rightPoint.GetValue().Y - leftPoint.GetValue().Y) * param)
			};
			return new LorroZo.Core.Geo.Geometry.Point(point.Y, point.X);
		}
		// Only an empty position list reaches this line.
		throw new Exception("Error in interpolation");
	}

	public LorroZo.Core.Geo.Geometry.Point GetPointFromPositions(int time)
	{
		IndexedValue<Point> leftPoint, rightPoint;
		int index;
		int result = this.GetPointsIndex(GetPositionSeries(), time, out leftPoint, out rightPoint, out index);

		if(result == 1)
		{
			return new LorroZo.Core.Geo.Geometry.Point(leftPoint.GetValue().Y, leftPoint.GetValue().X);
		}
		else if(result == 2)
		{
			var param = (double)(time - leftPoint.GetIndex()) / (rightPoint.GetIndex() - leftPoint.GetIndex());

			// The segment index is centerIndex, the element before time, so directions must hold
			// one cubic per gap between consecutive positions, built in the same order.
			var point = BezierPath.EvaluateCubicBezier(param, GetDirections()[index].GetValue());

			return new LorroZo.Core.Geo.Geometry.Point(point.Y, point.X);
		}

		return new LorroZo.Core.Geo.Geometry.Point(0, 0);
	}

	public double GetBearingAt(int time)
	{
		if(GetDirections().Count > 0)
		{
			IndexedValue<Point> left, right;
			int index;
			int result = GetPointsIndex(GetPositionSeries(), time, out left, out right, out index);

			if(result == 1)
			{
				// outside the sampled range or on a sample
				var tangent = BezierPath.EvaluateCubicBezierTangent(index == 0 ? 0 : 1, GetDirections()[index == 0 ? 0 : index - 1].GetValue());
				var linearPoint = BezierPath.EvaluateCubicBezier(index == 0 ? 0 : 1, GetDirections()[index == 0 ? 0 : index - 1].GetValue());
				// Adding the tangent to the curve point gives a second point one step along the
				// curve, so the bearing between them is the direction of travel.
				var point2 = linearPoint + tangent;
				return DistanceCalculations.bearing_point_to_point_degrees(linearPoint.Y, linearPoint.X, point2.Y, point2.X);
			}
			else if(result == 2)
			{
				var end = (double)(time - left.GetIndex()) / (right.GetIndex() - left.GetIndex());
				var tangent = BezierPath.EvaluateCubicBezierTangent(end, GetDirections()[index].GetValue());
				var linearPoint = BezierPath.EvaluateCubicBezier(end, GetDirections()[index].GetValue());
				var point2 = linearPoint + tangent;
				return DistanceCalculations.bearing_point_to_point_degrees(linearPoint.Y, linearPoint.X, point2.Y, point2.X);
			}
		}
		return 0;
	}

	public bool HasHeadings
	{
		// Fewer than 11 headings count as none, and callers then fall back to the bearing from the
		// track.
		get { return GetHeadings() != null && GetHeadings().Count > 10; }
	}

	public double GetHeadingAt(int time)
	{
		if(HasHeadings)
			return GtValueNormalized(GetHeadings(), time);
		else
			return Double.NaN;
	}

	public double GetBearingUnfiltered(int time)
	{
		return GetBearingAt(time);
	}

	public double GetHeadingOrBearing(int time)
	{
		if(PreferHeadings && HasHeadings)
			return GtValueNormalized(GetHeadings(), time);
		else
			return GetBearingAt(time);
	}

	private double GtValueNormalized(List<IndexedValue<double>> points, int time)
	{
		IndexedValue<double> leftPoint, rightPoint;
		int index;
		int result = this.GetPointsIndex(points, time, out leftPoint, out rightPoint, out index);

		if(result == 1)
		{
			return leftPoint.GetValue();
		}
		else if(result == 2)
		{
			var v1 = leftPoint.GetValue();
			var v2 = rightPoint.GetValue();
			// Headings are in degrees; when the two differ by more than 180 one is shifted down by
			// 360 so the blend takes the short way round. Example: 350 and 10 become -10 and 10,
			// giving 0 at the midpoint rather than 180. The result can be negative.
			if(Math.Abs(v1 - v2) > 180)
			{
				if(v1 > v2)
					v1 -= 360;
				else
					v2 -= 360;
			}
			var res = InterpolateHeading(v1, v2, leftPoint.GetIndex(), rightPoint.GetIndex(), time);
			return res;
		}
		return 0;
	}

	public double GetTurnRateAt(int time)
	{
		return GetValue(GetTurnRates(), time);
	}

	/// <summary>
	/// Pairs a value with a time key; ordering and equality in searches use only the key. CompareTo
	/// expects another IndexedValue of the same type.
	/// </summary>
	internal sealed class IndexedValue<T> : IComparable
	{
		T value;
		int index;
		internal IndexedValue(int index, T value)
		{
			SetIndex(index);
			SetValue(value);
		}
		internal IndexedValue(int index)
		{
			SetIndex(index);
		}
		internal T GetValue()
		{
			return value;
		}
		void SetValue(T value)
		{
			this.value = value;
		}
		internal int GetIndex()
		{
			return index;
		}
		void SetIndex(int index)
		{
			this.index = index;
		}
		public int CompareTo(object otherElement)
		{
			return GetIndex().CompareTo((otherElement as IndexedValue<T>).GetIndex());
		}
	}
}

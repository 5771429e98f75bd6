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

public sealed partial class FlattenedCollection<T> : IEnumerable, IEnumerator,
	INotifyCollectionChanged
	where T : INotifyPropertyChanged {
	public ProgressEventHandler ItemChanged;

	public EventHandler Refreshed;

	/// <summary>
	/// Event to fire when a child collection is changed
	/// </summary>
	public event NotifyCollectionChangedEventHandler CollectionChanged;

	/// <summary>
	/// List of collections contained in this.
	/// </summary>
	private readonly List<NotifyingCollection<T>> innerCollection;

	private int _CollectionIndex;
	private int _ItemIndex;

	public FlattenedCollection()
	{
		innerCollection = new List<NotifyingCollection<T>>();
		// The enumerator starts before the first item, with the item index at -1, so the first
		// MoveNext lands on item 0.
		Reset();
	}

	public void AddItem(NotifyingCollection<T> collection)
	{
		// A collection already added is ignored, so handlers are never attached twice.
		if(!innerCollection.Contains(collection))
		{
			innerCollection.Add(collection);
			collection.ItemPropertyChanged += OnItemPropertyChanged;
			collection.CollectionChanged += OnInnerCollectionChanged;
			collection.Cleared += OnInnerCollectionCleared;
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)collection));
			}
		}
	}

	public void RemoveItem(NotifyingCollection<T> collection)
	{
		if(innerCollection.Contains(collection))
		{
			innerCollection.Remove(collection);
			collection.ItemPropertyChanged -= OnItemPropertyChanged;
			collection.CollectionChanged -= OnInnerCollectionChanged;
			collection.Cleared -= OnInnerCollectionCleared;
			if(CollectionChanged != null)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)collection));
			}
		}
	}

	private void OnInnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// A Replace change carries both old and new items and is raised twice to listeners.
		if(e.OldItems != null && CollectionChanged != null)
		{
			CollectionChanged(this, e);
		}
		if(e.NewItems != null && CollectionChanged != null)
		{
			CollectionChanged(this, e);
		}
	}

	private void OnItemPropertyChanged(object sender, ValueChangedEventArgs e)
	{
		if(ItemChanged != null)
		{
			ItemChanged(this, e);
		}
	}

	/// <summary>
	/// The collection is its own enumerator, so two loops at once share one position, and each new
	/// enumeration has to call Reset first.
	/// </summary>
	public IEnumerator GetEnumerator() { return this; }

	public object Current
	{
		get
		{
			return innerCollection[_CollectionIndex][_ItemIndex];
		}
	}

	public bool MoveNext()
	{
		bool returnValue = false;
		if(_CollectionIndex < innerCollection.Count)
		{
			// Moves within the current collection until its last item, then to item 0 of the next
			// one.
			if(_ItemIndex < innerCollection[_CollectionIndex].Count - 1)
			{
				_ItemIndex++;
				returnValue = true;
			}
			else if(_CollectionIndex < innerCollection.Count - 1)
			{
				_CollectionIndex++;
				_ItemIndex = 0;
				// An empty inner collection stops the walk here; later collections are not
				// reached.
				if(_ItemIndex < innerCollection[_CollectionIndex].Count)
				{
					returnValue = true;
				}
			}
		}
		return returnValue;
	}

	public void Reset()
	{
		_CollectionIndex = 0;
		_ItemIndex = -1;
	}
}

internal sealed class CsvExporter
{
	public static void ExportMapLayers(IEnumerable<VectorLayerBase> assets, CSVExportOptions options, string fileName)
	{
		using(StreamWriter writer = new StreamWriter(fileName))
		{
			// Write headers
			if(options.ColumnHeaders)
			{
				writer.Write(ExportStrings.ExportHeadersLayers);
				writer.WriteLine();
			}

			// The id grows for every component, including those of a type that writes no rows, so
			// ids in the file can skip numbers.
			int depthTrackId = 0;
			foreach(VectorLayerBase asset in assets)
			{
				if(asset?.MapLayerComponents == null)
					continue;
				foreach(VectorMapLayerComponent mapLayer in asset.MapLayerComponents)
				{
					// Contour and Isobath are tested before PolyLine and Polygon so that, if they
					// derive from those types, they get the writer that adds depths.
					if(mapLayer is Contour)
					{
						WriteContour(depthTrackId, writer, asset.Name, mapLayer as Contour, options.DepthUnitsSetting);
					}
					else if(mapLayer is PolyLineMapLayerComponent)
					{
						WritePolyLine(depthTrackId, writer, asset.Name, mapLayer as PolyLineMapLayerComponent);
					}
					else if(mapLayer is Isobath)
					{
						WriteIsobath(depthTrackId, writer, asset.Name, mapLayer as Isobath, options.DepthUnitsSetting);
					}
					else if(mapLayer is PolygonMapLayerComponent)
					{
						WritePolygon(depthTrackId, writer, asset.Name, mapLayer as PolygonMapLayerComponent);
					}
					depthTrackId += 1;
				}
			}
		}
	}

	private static void WritePolygon(int id, StreamWriter writer, string name, PolygonMapLayerComponent plmlc)
	{
		if(plmlc == null)
			return;
		foreach(var pnt in plmlc.Polygon.Shell)
		{
			writer.WriteLine($"{id},{name},0,{pnt.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{pnt.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},0");
		}
		int holei = 0;
		foreach(var hole in plmlc.Polygon.Holes)
		{
			// Holes are numbered from 1; 0 in that column marks the outer shell.
			holei++;
			foreach(var pnt in hole)
			{
				writer.WriteLine($"{id},{name},{holei},{pnt.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{pnt.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},0");
			}
		}
	}

	private static void WriteIsobath(int id, StreamWriter writer, string name, Isobath plmlc, eDepthUnitsSetting depthUnits)
	{
		if(plmlc == null)
			return;
		float convert_shallower = plmlc.DepthMm;
		float convert_deeper = plmlc.DepthToMm;
		// Depths are stored in centimetres: 30.48 cm per foot, 100 cm per metre. Example: 457.2 cm
		// becomes 15 ft or 4.6 m (format 0.#). Any other setting leaves the centimetre values
		// unchanged.
		if(depthUnits == eDepthUnitsSetting.English)
		{
			convert_shallower /= 30.48f;
			convert_deeper /= 30.48f;
		}
		else
		if(depthUnits == eDepthUnitsSetting.Metric)
		{
			convert_shallower /= 100.0f;
			convert_deeper /= 100.0f;
		}

		foreach(var pnt in plmlc.Polygon.Shell)
		{
			writer.WriteLine(String.Format("{0},{1},0,{2},{3},0,{4},{5}", id, name, pnt.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture), pnt.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture), convert_shallower.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture), convert_deeper.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)));
		}
		int holei = 0;
		foreach(var hole in plmlc.Polygon.Holes)
		{
			holei++;
			foreach(var pnt in hole)
			{
				writer.WriteLine($"{id},{name},{holei},{pnt.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{pnt.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{convert_shallower.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)},{convert_deeper.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)}");
			}
		}
	}

	private static void WritePolyLine(int id, StreamWriter writer, string name, PolyLineMapLayerComponent plmlc)
	{
		if(plmlc == null)
			return;
		foreach(var pnt in plmlc.PolyLine)
		{
			writer.WriteLine($"{id},{name},0,{pnt.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{pnt.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},0");
		}
	}

	private static void WriteContour(int id, StreamWriter writer, string name, Contour plmlc, eDepthUnitsSetting depthUnits)
	{
		if(plmlc == null)
			return;
		float value = plmlc.Value;

		// Unlike WriteIsobath, every setting other than English is divided by 100 here.
		if(depthUnits == eDepthUnitsSetting.English)
		{
			value /= 30.48f;
		}
		else
		{
			value /= 100.0f;
		}

		foreach(var pnt in plmlc.PolyLine)
		{
			// Contour rows have no hole column and end with an empty trailing field, so they have
			// a different column layout from the other layer rows.
			writer.WriteLine($"{id},{name},{pnt.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{pnt.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{value.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)},");
		}
	}

	public static void ExportDepthTracks(IEnumerable<GPSDepthTrack> tracks, CSVExportOptions options, string fileName)
	{
		using(StreamWriter writer = new StreamWriter(fileName))
		{
			// Write headers
			if(options.ColumnHeaders)
			{
				string temp = ExportStrings.ExportGPSHeader + (options.DepthUnitsSetting == eDepthUnitsSetting.English ? ExportStrings.FeetUnits : ExportStrings.MetresUnits) + ",";

				if(options.ExportHardness)
					temp += ExportStrings.DepthHardnessHeader;

				if(options.ExportTime)
					temp += ExportStrings.DepthTimeHeader + (options.TimeDisplaySetting == eTimeDisplaySetting.UTC ? ExportStrings.UTC : ExportStrings.LocalTime) + ",";

				if(options.ExportName)
					temp += ExportStrings.DepthNameHeader;
				writer.Write(temp);
				writer.WriteLine();
			}

			// Write depth strings
			foreach(GPSDepthTrack track in tracks)
			{
				foreach(DepthSample dp in track)
				{
					writer.Write($"{dp.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{dp.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

					double depth = options.TideAdjustDepths ? dp.GetAdjustedDepth() : dp.GetDepth();

					double convert;
					if(options.DepthUnitsSetting == eDepthUnitsSetting.English)
						convert = 30.479999542236328;
					else
						convert = 100.0;
					depth /= convert;

					writer.Write($",{depth.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)}");

					if(options.ExportHardness)
					{
						writer.Write($",{dp.GetStoredHardness(eBottomType.E1).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)},{dp.GetStoredHardness(eBottomType.E2).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)},{dp.GetStoredHardness(eBottomType.PeakSV).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)}");
					}
					if(options.ExportTime)
					{
						// A sample's order is its offset in milliseconds from the track start.
						var time = track.StartTime + TimeSpan.FromMilliseconds(dp.GetOrder());
						var year = (options.TimeDisplaySetting == eTimeDisplaySetting.Local) ?
							TimeZoneInfo.ConvertTimeFromUtc(time.UtcDateTime, track.TimeZone) :
							time.UtcDateTime;
						// Unlike waypoints, sounding times use the shared DateTimeFormat.
						writer.Write(($",{year.ToString(ExportStrings.DateTimeFormat)}"));
					}

					if(options.ExportName)
						writer.Write(($",{track.Name}{ExportStrings.FileExtension}"));

					writer.WriteLine();
				}
			}
		}
	}

	public static void ExportWaypoints(IEnumerable<Waypoint> points, CSVExportOptions options, string fileName)
	{
		using(StreamWriter writer = new StreamWriter(fileName))
		{
			// Write headers
			if(options.ColumnHeaders)
			{
				string temp = ExportStrings.ExportGPSHeader;

				temp += (options.DepthUnitsSetting == eDepthUnitsSetting.English ? ExportStrings.FeetUnits : ExportStrings.MetresUnits) + ",";
				if(options.ExportTime)
					temp += ExportStrings.DepthTimeHeader + (options.TimeDisplaySetting == eTimeDisplaySetting.UTC ? ExportStrings.UTC : ExportStrings.LocalTime) + ",";

				if(options.ExportName)
					temp += ExportStrings.DepthNameHeader;
				writer.Write(temp);
				writer.WriteLine();
			}

			// Write gps positions with time
			foreach(Waypoint point in points)
			{
				writer.Write($"{point.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)},{point.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
				double depth = point.Depth_cm;
				double convert;

				if(options.DepthUnitsSetting == eDepthUnitsSetting.English)
					convert = 30.479999542236328;
				else
					convert = 100.0;
				depth /= convert;
				writer.Write($",{depth.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)}");

				if(options.ExportTime)
				{
					var time = point.Time;
					var year = (options.TimeDisplaySetting == eTimeDisplaySetting.Local) ?
						TimeZoneInfo.ConvertTimeFromUtc(time.UtcDateTime, point.WaypointCollection.TimeZone) :
						time.UtcDateTime;
					// This uses the current culture's default date format, not DateTimeFormat.
					writer.Write($",{year}");
				}
				if(options.ExportName)
					writer.Write($",{point.Name}{ExportStrings.FileExtension}");
				writer.WriteLine();
			}
		}
	}
}

public sealed class TrackRemover : IRefreshable
{
	private GPSDepthTrack gPSDepthTrack;

	public TrackRemover(GPSDepthTrack track)
	{
		gPSDepthTrack = track;
	}

	public void Refresh()
	{
		// handle projects depth
		foreach(Project current in WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)])
		{
			if(current.ContainsTrack(gPSDepthTrack))
			{
				// RemoveTrackFromProject returns an action, and it only takes effect when invoked.
				new ProjectTrackRemoval(current, gPSDepthTrack).RemoveTrackFromProject().Invoke();
			}
		}

		// handle mosaic
		foreach(NamedRecord current in WorkspaceManager.Instance.WorkspaceAssets[typeof(SidescanMosaic)])
		{
			((SidescanMosaic)current).RemoveSegmentsForTrack(gPSDepthTrack);
		}
	}
}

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
		var smoothList = SegmentFilter.Filter(TrackSmoother2.Smooth(list, 0.3), 1.5);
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

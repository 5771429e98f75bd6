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

/*
 * Holds one source's sounder data for a single channel: the depth track, the sonar samples, depth
 * pairs, colour table and profile, and statistics derived from the track. The constructor stores
 * the track, derives the depth range, time span and extent, then builds the track interpolator and
 * wraps the samples in a SampleSet. These statistics are stored values, so RecomputeStatistics has
 * to run again whenever the track list changes.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using Views;

public sealed class SounderDataSet
{
	private readonly long sourceId;

	private readonly int frequency;

	private eSonarChannel channel;

	private readonly GPSSounderProfile profile;

	private SampleSet sampleSet;

	private ColourLookupTable renderParams;

	private readonly List<DepthSample> segments;

	private TrackInterpolator heightMap;

	private List<Tuple<int, float>> depthTuples;

	private List<SonarSample> points;

	private int maxTimeMS;

	private int startTimeMS;

	private int endTimeMS;

	private GeographicExtent extent;

	private double minDepth;

	private double maxDepth;

	private DateTimeOffset startTime;

	public SounderDataSet(long sourceId, eSonarChannel channel, int frequency, List<DepthSample> segments, List<SonarSample> points, List<Tuple<int, float>> depthTuples, List<Tuple<int, Point>> positions, ColourLookupTable renderParams, GPSSounderProfile profile, bool preferHeadings)
	{
		this.sourceId = sourceId;
		Channel = channel;
		this.frequency = frequency;
		this.profile = profile;
		this.segments = segments;
		// RecomputeStatistics reads only the segments, so it can run before the other fields are
		// set.
		RecomputeStatistics();
		TrackInterpolator value = new TrackInterpolator(segments, depthTuples, positions, GetProfile(), true);
		// Headings are preferred only when the caller asks for them and DirectX is available.
		value.PreferHeadings = preferHeadings && DirectXSupport.HasDirectX;
		SetHeightMap(value);
		SetPoints(points);
		SetDepthTuples(depthTuples);
		SetRenderParams(renderParams);
		SetSampleSet(new SampleSet(points));
	}

	public long GetSourceId()
	{
		return sourceId;
	}

	public int Frequency
	{
		get
		{
			return frequency;
		}
	}

	public eSonarChannel Channel
	{
		get
		{
			return channel;
		}
		private set
		{
			channel = value;
		}
	}

	public GPSSounderProfile GetProfile()
	{
		return profile;
	}

	public SampleSet GetSampleSet()
	{
		return sampleSet;
	}

	private void SetSampleSet(SampleSet value)
	{
		sampleSet = value;
	}

	public ColourLookupTable GetRenderParams()
	{
		return renderParams;
	}

	private void SetRenderParams(ColourLookupTable value)
	{
		renderParams = value;
	}

	public List<DepthSample> GetSegments()
	{
		return segments;
	}

	public TrackInterpolator GetHeightMap()
	{
		return heightMap;
	}

	private void SetHeightMap(TrackInterpolator value)
	{
		heightMap = value;
	}

	public List<Tuple<int, float>> GetDepthTuples()
	{
		return depthTuples;
	}

	private void SetDepthTuples(List<Tuple<int, float>> value)
	{
		depthTuples = value;
	}

	public List<SonarSample> GetPoints()
	{
		return points;
	}

	private void SetPoints(List<SonarSample> value)
	{
		points = value;
	}

	public int GetMaxTimeMS()
	{
		return maxTimeMS;
	}

	public void SetMaxTimeMS(int value)
	{
		maxTimeMS = value;
	}

	public int StartTimeMS
	{
		get
		{
			return startTimeMS;
		}
		private set
		{
			startTimeMS = value;
		}
	}

	public int EndTimeMS
	{
		get
		{
			return endTimeMS;
		}
		private set
		{
			endTimeMS = value;
		}
	}

	public double GetMaxLatitude()
	{
		return GetExtent().MaxLatitude;
	}

	public double GetMaxLongitude()
	{
		return GetExtent().MaxLongitude;
	}

	public double GetMinLatitude()
	{
		return GetExtent().MinLatitude;
	}

	public double GetMinLongitude()
	{
		return GetExtent().MinLongitude;
	}

	public GeographicExtent GetExtent()
	{
		return extent;
	}

	private void SetExtent(GeographicExtent value)
	{
		extent = value;
	}

	public double MinDepth
	{
		get
		{
			return minDepth;
		}
		private set
		{
			minDepth = value;
		}
	}

	public double MaxDepth
	{
		get
		{
			return maxDepth;
		}
		private set
		{
			maxDepth = value;
		}
	}

	public DateTimeOffset StartTime
	{
		get
		{
			return startTime;
		}
		private set
		{
			startTime = value;
		}
	}

	/// <summary>
	/// Built from the largest order in the track, not from EndTimeMS, which is only the last item's
	/// order.
	/// </summary>
	public DateTimeOffset EndTime => StartTime.AddMilliseconds((double)GetMaxTimeMS());

	public void RecomputeStatistics()
	{
		// An empty track gives zero depths and times and a null extent, so the latitude and
		// longitude getters throw until data arrives.
		if (GetSegments().Count == 0)
		{
			MinDepth = 0.0;
			MaxDepth = 0.0;
			SetExtent(null);
			StartTimeMS = 0;
			EndTimeMS = 0;
			return;
		}
		// Start and end come from list order, and the list is not sorted here.
		StartTimeMS = GetSegments()[0].GetOrder();
		EndTimeMS = GetSegments()[GetSegments().Count - 1].GetOrder();
		// Orders 500, 900, 800 give start 500, end 800 and max 900. An all-negative track leaves
		// the max at 0.
		SetMaxTimeMS(0);
		// These starting values let the first sample's depth set both bounds.
		MinDepth = double.MaxValue;
		MaxDepth = double.MinValue;
		foreach (DepthSample item in GetSegments())
		{
			if (item.GetOrder() > GetMaxTimeMS())
			{
				SetMaxTimeMS(item.GetOrder());
			}
			MaxDepth = System.Math.Max(item.GetDepth(), MaxDepth);
			MinDepth = System.Math.Min(item.GetDepth(), MinDepth);
		}
		SetExtent(new CompositeGeographicExtent(GetSegments()).Extent);
	}

	public void SetChannel(eSonarChannel value)
	{
		Channel = value;
		// Keeps every sample's channel in step with the data set's channel.
		foreach (SonarSample item in GetPoints())
		{
			item.Channel = value;
		}
	}
}

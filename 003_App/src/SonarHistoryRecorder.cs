/*
 * Collects (channel, heading) pairs from bound records of one sonar type. An entry is added only
 * when the heading differs from the last one recorded, so a run of equal headings gives a single
 * entry.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;

internal sealed class SonarHistoryRecorder : IVisualBinder
{
	private readonly eSonarType sonarType;

	private List<Tuple<int, float>> SampleRateChangesList;

	/// <summary>
	/// Starts at float.MinValue, so a first record with any other heading is added.
	/// </summary>
	private float lastSample = float.MinValue;

	internal SonarHistoryRecorder(eSonarType sonarType)
	{
		this.sonarType = sonarType;
		SetSampleRateChanges(new List<Tuple<int, float>>());
	}

	/// <summary>
	/// Returns the live list rather than a copy, so callers see later additions.
	/// </summary>
	internal List<Tuple<int, float>> GetHistory()
	{
		return SampleRateChangesList;
	}

	private void SetSampleRateChanges(List<Tuple<int, float>> list)
	{
		SampleRateChangesList = list;
	}

	public void Bind(SonarRecord packet)
	{
		if (packet.GetSonarType() == sonarType && lastSample != (float)packet.GetHeading())
		{
			GetHistory().Add(new Tuple<int, float>(packet.GetChannel(), (float)packet.GetHeading()));
			lastSample = (float)packet.GetHeading();
		}
	}

	public void Unbind()
	{
	}
}

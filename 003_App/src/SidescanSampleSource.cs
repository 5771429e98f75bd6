/*
 * Supplies one sonar record per line of a sidescan channel read from a sonar file, with each
 * record's depth interpolated from depth samples sorted by order. The constructor reads the
 * channel's sample headers. Enumeration reads each sample's data block lazily and yields records
 * as it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorroZo.Core;

internal sealed class SidescanSampleSource : ProfileSourceBase {
	private readonly List<SonarSample> _samples;
	private readonly string _path;
	private readonly List<DepthSample> _depthSamples;

	public SidescanSampleSource(string path, eSonarChannel channel, List<DepthSample> depthSamples) {
		_path = path;
		_depthSamples = new List<DepthSample>(depthSamples);
		// The copy is sorted by order so InterpolateDepth can binary search it without the
		// caller's list changing.
		_depthSamples.Sort((left, right) => left.GetOrder().CompareTo(right.GetOrder()));

		var reader = new SonarFileReader2(path, false);
		var entry = reader.GetChannels().FirstOrDefault(let => let.Channel == channel);
		_samples = reader.ReadSonarSamples(entry.Index, entry.Channel);
	}

	private double InterpolateDepth(int order) {
		var probe = new DepthSample(0L);
		probe.SetOrder(order);

		int index = _depthSamples.BinarySearch(probe);

		if (index >= 0) {
			return _depthSamples[index].GetDepth();
		}

		index = ~index;

		// Orders before the first or after the last depth sample take that end's depth; between
		// two samples, depth is linear in order, so orders 10 and 20 with depths 200 and 300 give
		// 250 for order 15.
		if (index == 0) {
			return _depthSamples[0].GetDepth();
		}

		var previous = _depthSamples[Math.Max(0, index - 1)];

		if (index >= _depthSamples.Count) {
			return _depthSamples[_depthSamples.Count - 1].GetDepth();
		}

		var next = _depthSamples[index];

		return previous.GetDepth() + (double)(order - previous.GetOrder()) / (next.GetOrder() - previous.GetOrder()) *
			   (next.GetDepth() - previous.GetDepth());
	}

	public override IEnumerator<SonarRecord> GetEnumerator() {
		var blockReader = new BlockReader(_path);

		foreach (var sample in _samples) {
			byte[] block = blockReader.ReadBlock(sample, sample.MinWidth, sample.RecordCount);
			var row = new byte[sample.MinWidth];

			for (int line = 0; line < sample.RecordCount; line++) {
				for (int i = 0; i < sample.MinWidth; i++) {
					row[i] = block[line * sample.MinWidth + i];
				}

				int order = sample.GetLineOrder(line);

				var ping = new RangeScale(eSonarType.LowranceSIBoth);
				ping.SetPingIndex(0);
				ping.SetLatitude(0d);
				ping.SetLongitude(0d);
				ping.SetHeading(0d);
				// The interpolated depth is divided by 100, and the line order is stored as the
				// channel.
				ping.SetDepth(InterpolateDepth(order) / 100d);
				ping.SetChannel(order);
				ping.SetRawData(row);
				ping.SetBearing(sample.MinRange);
				ping.SetDistance(sample.MaxRange);
				ping.SetTimestamp(0L);
				ping.SetWidth(sample.MinWidth);
				ping.SetHeight(0);
				ping.SetSonarType(eSonarType.LowranceSIBoth);
				ping.SetIsValid(true);
				ping.SetRange(0d);
				ping.SetIsReversed(true);

				yield return ping;
			}
		}
	}
}

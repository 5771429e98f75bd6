/*
 * Reads every channel of a sonar file into a data set, shifting depths for the transducer's
 * position when the profile gives one, and wraps the sets in a SonarFile stamped with the current
 * local time.
 */
using System;
using System.Collections.Generic;
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
namespace LorroZo
{
	public sealed class SonarSetBuilder
	{
		public static SonarFile Build(string fileName, LorroZo.Models.GPSSounderProfile profile, bool flag)
		{
			SonarFileReader2 reader = new SonarFileReader2(fileName, false);

			var channels = reader.GetChannels();

			List<DepthSample> depthSamples;

			var dataSets = new Dictionary<eSonarChannel, SounderDataSet>();
			List<Tuple<int, float>> readings;
			// One empty list shared by every data set built here.
			List<Tuple<int, Point>> positions = new List<Tuple<int, Point>>();
			List<SonarSample> sonarSamples;
			ColourLookupTable colourTable;
			foreach (var channel in channels)
			{
				depthSamples = reader.ReadDepthSamples(channel.Index);
				sonarSamples = reader.ReadSonarSamples(channel.Index, channel.Channel);
				readings = reader.ReadReadings(channel.Index);

				// Offsets are applied only when either distance is non-zero.
				if (profile.TransducerForwardAftCM != 0 || profile.TransducerPortStarboardCM != 0)
				{
					depthSamples = TransducerOffsetCalculator.ApplyTransducerOffsets(depthSamples, profile, readings);
				}

				colourTable = reader.ReadColourTable(channel.Index);
				// A later channel of the same kind overwrites the earlier entry.
				dataSets[channel.Channel] = new SounderDataSet(channel.Index, channel.Channel, channel.Info, depthSamples, sonarSamples, readings, positions, colourTable, profile, flag);
			}

			return new SonarFile(fileName, StringTable.Lookup(303947129), DateTimeOffset.Now, TimeZoneInfo.Local, dataSets);
		}
	}
}

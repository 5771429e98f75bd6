/*
 * Creates a swath footprint for one sonar channel from a sample, three numeric values and start
 * and end points.
 */
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;

public static class SonarLayerFactory
{
	public static SwathFootprint CreateSonarLayer(eSonarChannel channel, SonarSample sample, double c, double d, double e, Point start, Point end)
	{
		return new SwathFootprint(sample, c, d, e, start, end, channel);
	}
}

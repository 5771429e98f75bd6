/*
 * Metric or English choice for depth, area and volume display.
 */
namespace LorroZo.Core.Geo.Display
{
	public enum eDepthUnitsSetting
	{
		Metric, English
	}
}

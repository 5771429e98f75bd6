/*
 * Speed display units; the speed conversions treat knots as the base unit.
 */
namespace LorroZo.Core.Geo.Display
{
	public enum eSpeedUnitsSetting
	{
		Knots, MPH, KMPH
	}
}

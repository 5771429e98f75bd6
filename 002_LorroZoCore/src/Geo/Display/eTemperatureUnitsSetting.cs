/*
 * Temperature display units; conversions fall back to Farenheit for undefined values.
 */
namespace LorroZo.Core.Geo.Display
{
	public enum eTemperatureUnitsSetting
	{
		Centigrade, Farenheit
	}
}

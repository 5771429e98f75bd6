/*
 * Names two temperature units; Centigrade has value zero, so it is the default.
 */
namespace App.Commands
{
	public enum TemperatureUnit
	{
		Centigrade, 
		Farenheit
	}
}

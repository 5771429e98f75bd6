/*
 * Names two distance units; Feet has value zero, so it is the default.
 */
namespace App.Commands
{
	public enum DistanceUnit
	{
		Feet, 
		Metres
	}
}

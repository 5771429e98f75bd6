/*
 * Chooses whether times are shown in UTC or local time.
 */
namespace LorroZo.Core.Geo.Display
{
	public enum eTimeDisplaySetting
	{
		UTC, Local
	}
}

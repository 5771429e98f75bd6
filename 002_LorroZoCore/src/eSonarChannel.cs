/*
 * Display channel categories; display_channel_for_channel maps sonar types onto them and defaults
 * to Primary.
 */
namespace LorroZo.Core
{
	public enum eSonarChannel
	{
		Primary,
		Secondary,
		Downscan,
		SidescanBoth,
		SidescanPort,
		SidescanStarboard
	}
}

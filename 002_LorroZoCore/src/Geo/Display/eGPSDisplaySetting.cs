/*
 * Three coordinate display formats: degrees-minutes-seconds, degrees with decimal minutes, or
 * decimal degrees.
 */
using System;

namespace LorroZo.Core.Geo.Display
{
	public enum eGPSDisplaySetting
	{
		DegreesMinutesSeconds,
		DegreesMinutesDecimal,
		Decimal
	}
}

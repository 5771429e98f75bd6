/*
 * Holds the raw fields of one sensor record. GetTimestamp turns unixSeconds into a DateTimeOffset
 * at offset zero. ToString formats every field, with that timestamp in place of the seconds,
 * through a looked-up format string.
 */
#region Using Directives

using System;

#endregion

internal sealed class SensorRecord
{
	internal int recordId;

	internal short channel;

	internal short bank;

	internal short kind;

	internal short status;

	internal int unixSeconds;

	internal int depthCode;

	internal int speedCode;

	internal int headingCode;

	internal int pitchCode;

	internal int rollCode;

	internal int temperatureCode;

	internal int voltageCode;

	internal int checksum;

	internal string note;

	internal DateTimeOffset GetTimestamp()
	{
		// Seconds are counted from the Unix epoch, so 86400 gives one day after it and negative
		// values give earlier times.
		return new DateTimeOffset(1970, 1, 1, 0, 0, 0, new TimeSpan(0)).AddSeconds(unixSeconds);
	}

	public override string ToString()
	{
		return string.Format(StringTable.Lookup(303946315), new object[] { recordId, channel, bank, kind, status, GetTimestamp(), depthCode, speedCode, headingCode, pitchCode, rollCode, temperatureCode, voltageCode, checksum, note });
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using NMEA;

/// <summary>
/// Reads one NMEA sentence whose kind is in the filter. The summary carries what the listeners
/// read: minDepth the latitude, maxDepth the longitude, meanDepth the heading (RMC track),
/// endDepth the depth in centimetres and measuredAt the sentence time (UTC). A field the sentence
/// does not give stays at -999. The position choices of the NMEA import read GGA and RMC.
/// </summary>
public static class SentenceFilterHelper
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    private static readonly SentenceIdentifiers[] ImportPositions =
    {
        SentenceIdentifiers.MapsourceWaypointProprietary, SentenceIdentifiers.GPXLocationWaypoint, SentenceIdentifiers.GPXTrackPoint
    };

    public static MeasurementSummary ExtractTimeLatLonDepth(string line, HashSet<SentenceIdentifiers> filter)
    {
        MeasurementSummary summary = new MeasurementSummary();
        string text = line?.Trim() ?? string.Empty;
        int star = text.IndexOf('*');
        string[] fields = (star == -1 ? text : text.Substring(0, star)).Split(',');
        if (fields[0].Length < 6 || fields[0][0] != '$')
        {
            return summary;
        }

        string kind = fields[0].Substring(fields[0].Length - 3);
        bool importPosition = filter.Overlaps(ImportPositions);
        if (kind == "GGA" && fields.Length > 6 && (importPosition || filter.Contains(SentenceIdentifiers.GGA) || fields[0] == "$GPGGA" && filter.Contains(SentenceIdentifiers.GPGGA)))
        {
            summary.measuredAt = ReadTime(fields[1], DateTime.UtcNow.ToString("ddMMyy", Invariant));
            // Quality 0 is no fix.
            if (fields[6] != "0")
            {
                ReadPosition(summary, fields, 2);
            }
        }
        else if (kind == "RMC" && fields.Length > 9 && (importPosition || filter.Contains(SentenceIdentifiers.RMC)))
        {
            summary.measuredAt = ReadTime(fields[1], fields[9]);
            // Status V is a void fix.
            if (fields[2] == "A")
            {
                ReadPosition(summary, fields, 3);
                summary.meanDepth = ReadNumber(fields[8]);
            }
        }
        else if (kind == "DBT" && fields.Length > 3 && (filter.Contains(SentenceIdentifiers.DBT) || filter.Contains(SentenceIdentifiers.DepthBelowTransducer)))
        {
            summary.endDepth = ReadCentimetres(fields[3]);
        }
        else if (kind == "DPT" && fields.Length > 1 && filter.Contains(SentenceIdentifiers.DPT))
        {
            summary.endDepth = ReadCentimetres(fields[1]);
        }

        return summary;
    }

    private static double ReadNumber(string field)
    {
        double value;
        return double.TryParse(field, NumberStyles.Float, Invariant, out value) ? value : -999d;
    }

    /// <summary>
    /// A depth in metres as centimetres; -999 when it does not read.
    /// </summary>
    private static double ReadCentimetres(string field)
    {
        double metres = ReadNumber(field);
        return metres == -999d ? metres : metres * 100d;
    }

    /// <summary>
    /// ddmm.mmmm N/S then dddmm.mmmm E/W, from the given field on.
    /// </summary>
    private static void ReadPosition(MeasurementSummary summary, string[] fields, int first)
    {
        double latitude = ReadNumber(fields[first]);
        double longitude = ReadNumber(fields[first + 2]);
        if (latitude == -999d || longitude == -999d)
        {
            return;
        }

        latitude = Math.Floor(latitude / 100d) + latitude % 100d / 60d;
        longitude = Math.Floor(longitude / 100d) + longitude % 100d / 60d;
        summary.minDepth = fields[first + 1] == "S" ? -latitude : latitude;
        summary.maxDepth = fields[first + 3] == "W" ? -longitude : longitude;
    }

    /// <summary>
    /// hhmmss(.ss) on the date ddmmyy; null when either does not read.
    /// </summary>
    private static DateTimeOffset? ReadTime(string time, string date)
    {
        DateTime value;
        if (time.Length < 6 || !DateTime.TryParseExact(date + time.Substring(0, 6), "ddMMyyHHmmss", Invariant, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out value))
        {
            return null;
        }

        double fraction = ReadNumber("0" + time.Substring(6));
        return new DateTimeOffset(value).AddSeconds(fraction > 0 ? fraction : 0);
    }
}

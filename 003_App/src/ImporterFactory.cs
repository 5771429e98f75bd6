/*
 * Maps a file extension to the reader that imports it, and returns null when no reader applies.
 */
using NMEA;
using LorroZo.FileHandling;
using System.Collections.Generic;

internal sealed class ImporterFactory
{

    /// <summary>
    /// Create the appropriate parser for the given extension
    /// </summary>
    public static ISounderProfileReader CreateImporter(string extension, csv_import_options csv, NmeaImportViewModel nmeaSettings)
    {
        // Lowercasing makes the match case-insensitive; a null extension throws here.
        extension = extension.ToLower();
        if (extension == StringTable.Lookup(303955064))
            return new GpxTrackImporter();
        if (extension == StringTable.Lookup(303955063))
            return new LowranceImporter();
        if (extension == StringTable.Lookup(303945148)
            || extension == StringTable.Lookup(303944262)
            || extension == StringTable.Lookup(303944267)
            || extension == StringTable.Lookup(303944292)
            || extension == StringTable.Lookup(303944285))
            return new SimpleImporter();
        if (extension == StringTable.Lookup(303948515))
            return new SonarImporter();
        if (extension == StringTable.Lookup(303954946))
            return new GpsDepthTrackImporter();
        if (extension == StringTable.Lookup(303954968))
            return new PositionImporter();
        if (extension == StringTable.Lookup(303944541))
            return new SounderProfileQuery();
        if (extension == StringTable.Lookup(303954967))
            return new WaypointFileImporter();
        if (extension == StringTable.Lookup(303954978)
            || extension == StringTable.Lookup(303955001))
            return new SoundingCsvImporter(csv);
        // For these two extensions the reader depends on which settings are passed: NMEA settings
        // win, then CSV options that keep empty rows, then any CSV options. With neither, null is
        // returned.
        if (extension == StringTable.Lookup(303944307)
            || extension == StringTable.Lookup(303954996))
        {
            if (nmeaSettings != null)
            {
                // Depth sentence identifiers come first, followed by position ones, in a single
                // list handed to the NMEA reader.
                List<SentenceIdentifiers> sentences = new List<SentenceIdentifiers>(nmeaSettings.DepthSentences);
                sentences.AddRange(nmeaSettings.PositionSentences);
                return new NmeaTrackImporter(sentences);
            }
            // The null-conditional check treats missing CSV options as not keeping empty rows.
            if (csv?.GetKeepEmptyRows() == true)
                return new SimpleImporter();
            if (csv != null)
                return new SoundingCsvImporter(csv);
            return null;
        }

        // Unmatched extensions yield null, so callers must check the result before reading.
        return null;
    }
}

using System;
using System.IO;
using LorroZo.Models;

/// <summary>
/// Picks the source of a sounder log's records by the file's extension: Lowrance .sl2 frames
/// through SonarRecordReader2 (X and Y swapped for an Elite 7 profile), .sl3 frames through
/// BinaryRecordParser, which skips their longer headers. No source names a reader for the other
/// log extensions, so those are refused.
/// </summary>
internal static class SonarReaderFactory
{
    public static ProfileSourceBase CreateReader(string path, GPSSounderProfile profile)
    {
        string ext = Path.GetExtension(path)?.ToLower();
        if (ext == ".sl2")
            return new RecordFileSource(path, new SonarRecordReader2(profile.LowranceElite7));
        if (ext == ".sl3")
            return new RecordFileSource(path, new BinaryRecordParser());
        throw new NotSupportedException(ext + " sounder logs have no reader");
    }
}

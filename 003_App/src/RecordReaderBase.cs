using System.IO;

/// <summary>
/// Reads one sonar record from a log at the reader's position; a record that can't be read gives
/// null.
/// </summary>
public abstract class RecordReaderBase
{
    internal abstract SonarRecord ReadRecord(BinaryReader reader, long offset = 0L);
}

/*
 * Streams SonarRecords from a binary file by asking a record reader for the next record until the
 * stream ends. It reports progress as the percentage of the file consumed and skips reads that
 * return null.
 */
using System.Collections.Generic;
using System.IO;

public sealed class RecordFileSource : ProfileSourceBase
{
	private readonly string filename;

	private readonly RecordReaderBase reader;

	/// <summary>
	/// Without a record reader, the records are read by SonarRecordReader4.
	/// </summary>
	public RecordFileSource(string filename, RecordReaderBase reader = null)
	{
		this.filename = filename;
		this.reader = reader;
	}

	public override IEnumerator<SonarRecord> GetEnumerator()
	{
		using BinaryReader stream = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read));
		// A new SonarRecordReader4 is created on each enumeration when no reader was given.
		RecordReaderBase r = reader ?? new SonarRecordReader4();
		while (stream.BaseStream.Position < stream.BaseStream.Length)
		{
			SonarRecord packet = r.ReadRecord(stream, 0L);
			// This is the percentage of bytes read: position 512 of 2048 gives 25.
			ReportProgress((double)(100 * stream.BaseStream.Position) / (double)stream.BaseStream.Length);
			if (packet != null)
			{
				yield return packet;
			}
		}
	}
}

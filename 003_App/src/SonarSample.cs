using System;
using System.Collections.Generic;
using LorroZo.Core;

/// <summary>
/// A run of sonar records of one channel: the raw bytes of each record, a (record, time) marker
/// every 16 records, and the range span the records cover. Times are milliseconds from the start
/// of the log, as a record's channel value gives them.
/// </summary>
public sealed class SonarSample : IComparable<SonarSample>
{
    /// <summary>
    /// Starts a run at the given record: it begins and ends at the record's time and takes the
    /// record's range and width. The record itself is added by the caller.
    /// </summary>
    public SonarSample(SonarRecord record)
    {
        Segments = new List<Tuple<int, int>>();
        RawRecords = new List<byte[]>();
        StartTime = record.GetChannel();
        EndTime = record.GetChannel();
        MinRange = record.GetRange();
        MinWidth = record.GetWidth();
    }

    /// <summary>
    /// Copies everything but the raw records, which start empty.
    /// </summary>
    public SonarSample(SonarSample other)
    {
        Segments = new List<Tuple<int, int>>(other.Segments);
        RawRecords = new List<byte[]>();
        Channel = other.Channel;
        StartTime = other.StartTime;
        EndTime = other.EndTime;
        RecordCount = other.RecordCount;
        MinRange = other.MinRange;
        MaxRange = other.MaxRange;
        MinWidth = other.MinWidth;
        RowIndex = other.RowIndex;
        ColumnOffset = other.ColumnOffset;
        RangeStart = other.RangeStart;
        FileName = other.FileName;
    }

    public eSonarChannel Channel { get; set; }

    public int StartTime { get; set; }

    public int EndTime { get; set; }

    /// <summary>(record index, time) pairs in record order.</summary>
    public List<Tuple<int, int>> Segments { get; private set; }

    public int RecordCount { get; set; }

    public List<byte[]> RawRecords { get; private set; }

    /// <summary>Near edge of the range span.</summary>
    public double MinRange { get; set; }

    /// <summary>Far edge of the range span.</summary>
    public double MaxRange { get; set; }

    /// <summary>Bytes in the narrowest record.</summary>
    public int MinWidth { get; set; }

    /// <summary>The tile the run was packed into.</summary>
    public int RowIndex { get; set; }

    /// <summary>Where the run's record bytes start across its tile.</summary>
    public int ColumnOffset { get; set; }

    /// <summary>The tile line the run's first record lies on.</summary>
    public int RangeStart { get; set; }

    /// <summary>The file holding the run's record bytes, as the reader of the log gives it.</summary>
    public string FileName { get; set; }

    public SonarSample Clone()
    {
        SonarSample clone = new SonarSample(this);
        clone.RawRecords.AddRange(RawRecords);
        return clone;
    }

    /// <summary>
    /// Time of a record. Between two markers the time runs in proportion to the record index;
    /// after the last marker it runs on to the end time at RecordCount. Markers (0, 1000) and
    /// (16, 1800) give 1400 for record 8.
    /// </summary>
    public int GetLineOrder(int line)
    {
        int index = Segments.Count - 1;
        while (index > 0 && Segments[index].Item1 > line)
            index--;
        int startLine, startTime, endLine, endTime;
        GetSegment(index, out startLine, out startTime, out endLine, out endTime);
        if (endLine == startLine)
            return startTime;
        return startTime + (int)((long)(endTime - startTime) * (line - startLine) / (endLine - startLine));
    }

    /// <summary>
    /// The record position, with its fraction, at a time: the inverse of GetLineOrder.
    /// </summary>
    public float GetRangePosition(int time)
    {
        int index = 0;
        while (index < Segments.Count - 1 && Segments[index + 1].Item2 <= time)
            index++;
        int startLine, startTime, endLine, endTime;
        GetSegment(index, out startLine, out startTime, out endLine, out endTime);
        if (endTime == startTime)
            return startLine;
        return startLine + (float)(time - startTime) / (endTime - startTime) * (endLine - startLine);
    }

    /// <summary>A marker and where its stretch ends: the next marker, or RecordCount at EndTime.</summary>
    private void GetSegment(int index, out int startLine, out int startTime, out int endLine, out int endTime)
    {
        startLine = Segments[index].Item1;
        startTime = Segments[index].Item2;
        endLine = index < Segments.Count - 1 ? Segments[index + 1].Item1 : RecordCount;
        endTime = index < Segments.Count - 1 ? Segments[index + 1].Item2 : EndTime;
    }

    /// <summary>
    /// The raw records one after another, each in width bytes: a shorter record is padded with
    /// zeros, a longer one cut.
    /// </summary>
    public byte[] One_Dimensional_Array(int width)
    {
        byte[] result = new byte[RawRecords.Count * width];
        for (int i = 0; i < RawRecords.Count; i++)
            Array.Copy(RawRecords[i], 0, result, i * width, Math.Min(width, RawRecords[i].Length));
        return result;
    }

    /// <summary>Runs sort by start time.</summary>
    public int CompareTo(SonarSample other)
    {
        return StartTime.CompareTo(other.StartTime);
    }
}

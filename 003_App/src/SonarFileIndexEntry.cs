/// <summary>
/// One stretch of a sonar log file: where its pings start in the file, how long they are and the
/// time they cover in milliseconds from the track start. end_index is the next entry's file_index.
/// </summary>
public sealed class SonarFileIndexEntry
{
    public int time_offset_ms;
    public int end_time;
    public long file_index;
    public long end_index;
    public int ping_length;
    public int header_length;
    public int num_pings;
    public double upper_limit;
    public double lower_limit;
    public string file_name;
}

namespace LorroZo.FileHandling
{
    /// <summary>
    /// How the coordinates of a delimited file are read: degrees, minutes and seconds, or
    /// decimal degrees.
    /// </summary>
    public enum ProjectionMode
    {
        DegreeMinutesSeconds,
        DecimalDegree,
    }
}

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A source of sonar records read from a log, enumerated in file order; it keeps how far the
/// reading has come, in percent.
/// </summary>
public abstract class ProfileSourceBase : IEnumerable<SonarRecord>
{
    private double _progress;

    public abstract IEnumerator<SonarRecord> GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public double GetProgress()
    {
        return _progress;
    }

    protected void ReportProgress(double percent)
    {
        _progress = percent;
    }
}

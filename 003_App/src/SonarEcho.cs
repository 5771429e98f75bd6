/*
 * Holds one sonar echo: a sequence number, side, distance and four vertex segments, fixed at
 * construction because the setters are private. Echoes sort by sequence, then by distance.
 */
using System;
using LorroZo.Core;

internal sealed class SonarEcho : IComparable
{
    internal int sequence;

    internal ePortStarboard side;

    internal float distance;

    private VertexData2 fFirstSegment;

    private VertexData2 fSecondSegment;

    private VertexData2 fThirdSegment;

    private VertexData2 fFourthSegment;

    /// <summary>
    /// The fourth-segment parameter comes before the third; values are matched to fields by name,
    /// so callers must pass fourth before third.
    /// </summary>
    internal SonarEcho(int sequence, float distance, ePortStarboard side, VertexData2 firstSegment, VertexData2 secondSegment, VertexData2 fourthSegment, VertexData2 thirdSegment)
    {
        this.sequence = sequence;
        this.distance = distance;
        this.side = side;
        SetFirstSegment(firstSegment);
        SetSecondSegment(secondSegment);
        SetThirdSegment(thirdSegment);
        SetFourthSegment(fourthSegment);
    }

    internal VertexData2 GetFirstSegment()
    {
        return fFirstSegment;
    }

    private void SetFirstSegment(VertexData2 value)
    {
        fFirstSegment = value;
    }

    internal VertexData2 GetSecondSegment()
    {
        return fSecondSegment;
    }

    private void SetSecondSegment(VertexData2 value)
    {
        fSecondSegment = value;
    }

    internal VertexData2 GetThirdSegment()
    {
        return fThirdSegment;
    }

    private void SetThirdSegment(VertexData2 value)
    {
        fThirdSegment = value;
    }

    internal VertexData2 GetFourthSegment()
    {
        return fFourthSegment;
    }

    private void SetFourthSegment(VertexData2 value)
    {
        fFourthSegment = value;
    }

    /// <summary>
    /// Example: (2, 5.0) sorts before (3, 1.0), and (2, 1.5) before (2, 4.0). A null or
    /// non-SonarEcho argument leaves other null, and reading other.sequence then throws
    /// NullReferenceException.
    /// </summary>
    public int CompareTo(object obj)
    {
        SonarEcho other = obj as SonarEcho;
        if (sequence != other.sequence)
        {
            return sequence.CompareTo(other.sequence);
        }
        return distance.CompareTo(other.distance);
    }
}

using LorroZo.Core;

/// <summary>
/// One sidescan quad ready for tessellation (SonarTrackModel.BuildSegments, MeshBuilder). The
/// corners come in the order of the swath outline: near start, near end, far end, far start.
/// A and B lie on the near edge, C and D on the far edge; A and C at the start, B and D at the
/// end. So D-B is the end edge and C-A the start edge, and a segment's D-B edge is the next
/// segment's C-A edge.
/// </summary>
public sealed class TrackSegment
{
    private readonly Vertex nearStart;
    private readonly Vertex nearEnd;
    private readonly Vertex farEnd;
    private readonly Vertex farStart;

    /// <summary>
    /// The start time and strip index are taken as the caller passes them; nothing reads them back.
    /// </summary>
    public TrackSegment(int textureIndex, float startTime, ePortStarboard portStarboard,
        Vertex nearStart, Vertex nearEnd, Vertex farEnd, Vertex farStart, int stripIndex)
    {
        TextureIndex = textureIndex;
        PortStarboard = portStarboard;
        this.nearStart = nearStart;
        this.nearEnd = nearEnd;
        this.farEnd = farEnd;
        this.farStart = farStart;
    }

    public int TextureIndex { get; }

    public ePortStarboard PortStarboard { get; }

    public Vertex GetCornerA() => nearStart;

    public Vertex GetCornerB() => nearEnd;

    public Vertex GetCornerC() => farStart;

    public Vertex GetCornerD() => farEnd;
}

/*
 * Per-vertex data for a sonar mesh: a homogeneous position, a normal, a texture coordinate, the
 * range, the angle and a port/starboard flag. Two vertices can be blended linearly.
 */
using SharpDX;
using LorroZo.Core;

public struct Vertex
{
    public Vector4 Position;
    public Vector3 Normal;
    public Vector2 TexCoord;
    public float Range;
    public float Angle;
    public int Side;
    public Vertex(float px, float py, float pz, float nx, float ny, float nz, float range, float u, float v, float angle, ePortStarboard portStarboard)
    {
        Position = new Vector4(px, py, pz, 1f);
        Normal = new Vector3(nx, ny, nz);
        TexCoord = new Vector2(u, v);
        Range = range;
        Angle = angle;
        // Stored as an int: 0 for port and 1 for any other value.
        Side = portStarboard == ePortStarboard.Port ? 0 : 1;
    }
    /// <summary>
    /// Only position and normal are blended; range, texture coordinate and side come from this
    /// vertex, and Angle stays 0. With factor 0.5, positions at x=0 and x=2 give x=1.
    /// </summary>
    public Vertex Interpolate(Vertex other, float factor)
    {
        return new Vertex()
        {
            Position = Vector4.Lerp(Position, other.Position, factor),
            Normal = Vector3.Lerp(Normal, other.Normal, factor),
            Range = Range,
            TexCoord = TexCoord,
            Side = Side,
        };
    }
}

/*
 * Vertex record with colour, position, texture coordinate and size; Interpolate blends Colour and
 * Position toward the other vertex's Position and Normal, keeping Size and texture coordinate.
 */
using SharpDX;

public struct VertexData2
{
	public Vector4 Colour;
	public Vector3 Position;
	public Vector2 TextureCoordinate;
    public float Size;

    /// <summary>
    /// Arguments fill fields in order: the first three go to Colour with alpha fixed at 1, the next
    /// three to Position, th to Size, and u and v to the texture coordinate.
    /// </summary>
    public VertexData2(float px, float py,float pz, float nx, float ny, float nz,float th,float u,float v)
    {
        this.Colour = new Vector4(px, py, pz, 1.0f);
        this.Position = new Vector3(nx, ny, nz);
        this.TextureCoordinate = new Vector2(u, v);
        this.Size = th;
    }

    public Vertex Interpolate(Vertex other,float amount)
    {
        return new Vertex()
        {
        Position = Vector4.Lerp(Colour,other.Position,amount),
        Normal =Vector3.Lerp(Position,other.Normal,amount),
        Range = Size,
        TexCoord = TextureCoordinate
        };
    }
}

/*
 * Fixed layout of a transform matrix followed by reserved and padding fields. The fields add up to
 * 128 bytes: 64 for the matrix plus fourteen 4-byte values plus two 4-byte paddings.
 */
using SharpDX;

public struct TransformBuffer
{
    public Matrix transform;
    public float Reserved1;
    public float Reserved2;
    public float Reserved3;
    public float Reserved4;
    public float Reserved5;
    public float Reserved6;
    public float Reserved7;
    public float Reserved8;
    public float Reserved9;
    public int Reserved10;
    public int Reserved11;
    public float Reserved12;
    public int Reserved13;
    public int Reserved14;
    private readonly int _padding1;
    private readonly int _padding2;

    /// <summary>
    /// Scales first and then translates, so with row vectors (x, y) maps to (x·scaleX + offsetX,
    /// y·scaleY + offsetY); the matrix is stored transposed.
    /// </summary>
    internal void SetTransform(float scaleX, float scaleY, float offsetX, float offsetY)
    {
        transform = Matrix.Scaling(scaleX, scaleY, 1f) * Matrix.Translation(offsetX, offsetY, 0f);
        transform.Transpose();
    }
}

using SharpDX;

/// <summary>
/// The constant buffer of one sidescan track (DepthTrackRenderer): the extent transform, the
/// track's start and end time in seconds and the range scale. Field order and size define the
/// memory layout (a multiple of 16 bytes), so do not reorder or remove fields.
/// </summary>
public struct ViewTransform
{
    public Matrix Matrix;
    public float Top;
    public float Depth;
    public float Width;
    private readonly float _padding;

    internal void SetTransform(float scaleX, float scaleY, float offsetX, float offsetY)
    {
        Matrix = Matrix.Scaling(scaleX, scaleY, 1f) * Matrix.Translation(offsetX, offsetY, 0f);
        // Transposed after combining, as the shader reads the matrix column by column.
        Matrix.Transpose();
    }
}

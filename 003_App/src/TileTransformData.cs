/*
 * Per-tile constant data for a GPU shader, laid out explicitly at 208 bytes: three 4x4 float
 * matrices of 64 bytes each followed by four ints. SetTransforms fills the three matrices and
 * TextureIndex, but not Stride, Layer or Slot.
 */
using SharpDX;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 208)]
public struct TileTransformData
{
    [FieldOffset(0)]
    public Matrix WorldMatrix;
    [FieldOffset(64)]
    public Matrix TileScaleMatrix;
    [FieldOffset(128)]
    public Matrix TexelScaleMatrix;

    [FieldOffset(192)]
    public int TextureIndex;
    [FieldOffset(196)]
    public int Stride;
    [FieldOffset(200)]
    public int Layer;
    [FieldOffset(204)]
    public int Slot;


    internal void SetTransforms( float scaleX, float scaleY, float translateX, float translateY, float width,
                                 float height, float tileScale, float texelScale, int textureIndex )
    {
        // With SharpDX's row-vector order, points are translated and then scaled, e.g. translate
        // 10 and scale 2 give x' = (x + 10) * 2.
        WorldMatrix = Matrix.Translation( translateX, translateY, 0 ) * Matrix.Scaling( scaleX, scaleY, 1 );
        TileScaleMatrix = Matrix.Scaling( tileScale / width, tileScale / height, 1 );
        TexelScaleMatrix = Matrix.Scaling( texelScale / width, texelScale / height, 1 );

        // Transposed because SharpDX matrices are row-major while HLSL constant buffers use
        // column-major packing by default.
        WorldMatrix.Transpose();
        TileScaleMatrix.Transpose();
        TexelScaleMatrix.Transpose();

        TextureIndex = textureIndex;
    }
}

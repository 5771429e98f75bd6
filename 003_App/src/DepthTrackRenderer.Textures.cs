// A plain stand-in for the part of the renderer no source declares: the textures a sidescan
// track's shaders read (the shader files are blank placeholders, so this layout is the
// stand-in's own).
using SharpDX.Direct3D11;
using SharpDX.DXGI;

public sealed partial class DepthTrackRenderer
{
    /// <summary>
    /// The channel's colour table keeps only its range scale (already in Constants.Width), not the
    /// tone curves it was made from, so there is no colour texture to build from it.
    /// </summary>
    private void CalculateMeta(ColourLookupTable lookup)
    {
    }

    /// <summary>
    /// One R32_Float texel a depth sample, in a texture one row high.
    /// </summary>
    private void InitializeDepthTypes(float[] depths)
    {
        DepthTexture = device.CreateTexture2D(new SampleDescription(1, 0), depths.Length, 1,
            BindFlags.ShaderResource, Format.R32_Float, ResourceOptionFlags.None);
        device.ImmediateContext.UpdateSubresource(depths, DepthTexture);
        DepthView = new ShaderResourceView(device, DepthTexture);
    }
}

/*
 * Owns one Direct3D 11 constant buffer for a mosaic segment and fills it with that segment's
 * ShaderSettings. The buffer is created in the constructor with default usage and no CPU access,
 * so its contents change only through UpdateSubresource. UpdateConstants rebuilds the struct from
 * the segment, its parent mosaic view model and the caller's arguments, then uploads it in one
 * call; ReleaseBuffer disposes the buffer and nulls the field.
 */
using System;
using LorroZo.ViewModels.Mosaic;
using SharpDX;
using SDX = SharpDX;

public sealed class SegmentConstantBuffer
{
    private readonly MosaicSegmentViewModel _Segment;
    private readonly SDX.Direct3D11.Device _Device;

    public SDX.Direct3D11.Buffer ConstantBuffer;
    public ShaderSettings constantData;
    public SegmentConstantBuffer(MosaicSegmentViewModel s, SDX.Direct3D11.Device d)
    {
        _Segment = s;
        _Device = d;

        constantData = new ShaderSettings();

        // Direct3D 11 requires a constant buffer's size to be a multiple of 16 bytes, so
        // ShaderSettings has to keep such a size or creation fails.
        ConstantBuffer = new SDX.Direct3D11.Buffer(_Device, SDX.Utilities.SizeOf<ShaderSettings>(),
            SDX.Direct3D11.ResourceUsage.Default,
            SDX.Direct3D11.BindFlags.ConstantBuffer, SDX.Direct3D11.CpuAccessFlags.None, SDX.Direct3D11.ResourceOptionFlags.None, 0);
    }

    public MosaicSegmentViewModel GetSegmentViewModel() => _Segment;

    public void UpdateConstants(int c_total, int start, int end, bool cg)
    {
        constantData.Opacity = (float)_Segment.Properties.Opacity;

        // Mosaic and segment brightness are summed and scaled: 64 + 64 gives 0.5.
        constantData.Brightness = (_Segment.SidescanMosaicViewModel.Properties.Brightness + _Segment.Properties.Brightness) / 256f;
        // Contrast starts from 1: summed values of 0 give 1, and 64 + 64 gives 2.
        constantData.Contrast = 1f + (_Segment.Properties.Contrast + _Segment.SidescanMosaicViewModel.Properties.Contrast) / 128f;

        constantData.AGInfluence = _Segment.SidescanMosaicViewModel.Properties.AGInfluence;

        // The range start and end are passed in thousandths, so 2500 becomes 2.5.
        constantData.RangeStart = start / 1000f;
        constantData.RangeEnd = end / 1000f;

        constantData.Enabled = cg;

        constantData.SegmentId = _Segment.SegmentId;
        constantData.PortLowerLimit = (float)_Segment.RangePort.lower_limit;
        constantData.PortUpperLimit = (float)_Segment.RangePort.upper_limit;
        constantData.StarboardLowerLimit = (float)_Segment.RangeStarboard.lower_limit;
        constantData.StarboardUpperLimit = (float)_Segment.RangeStarboard.upper_limit;

        // E.g. ZOrder 1 of 4 segments gives (2 / 4) / 100000 = 0.000005.
        constantData.ZOrderDepth = ((float)(_Segment.ZOrder + 1) / (float)c_total)/100000f;
        constantData.SegmentCount = c_total;
        constantData.DepthOffset = _Segment.DepthOffset;

        _Device.ImmediateContext.UpdateSubresource(ref constantData, ConstantBuffer);
    }

    public void ReleaseBuffer()
    {
        BufferHelper.DisposeAndSet(ref ConstantBuffer, null);
    }

}

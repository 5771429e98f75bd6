/*
 * Draws a sonar image with Direct3D 11 as an indexed triangle mesh, using a vertex shader and a
 * pixel shader compiled from the embedded Sonar.fx resource. CreateResources compiles the shaders
 * and creates two constant buffers. InitializePipeline creates the sidescan accumulator, the
 * shadow helper and the main sampler. UploadGeometry, LoadGainCurve and UploadPalette replace the
 * mesh and the two lookup textures, and the public setters write into a CPU-side TransformBuffer
 * that Render copies to the GPU every frame. ProcessSamples feeds sample rows into the
 * accumulator. Render binds the accumulator's shade and raw views with the lookup textures, clears
 * the target to white, draws, and can add a second fade pass. Render dereferences the accumulator
 * directly, so InitializePipeline must have run first.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using FeatureLevel = SharpDX.Direct3D.FeatureLevel;
using SharpDX.D3DCompiler;
using LorroZo.Core;

// The SonarImageRenderer class is in-charge of:
// - Load/unload the shader files (.fx)
// - Rendering the meshes.
// This class inherits from the BaseRenderer class who contains
// information which helps for initializing Direct 3D.

public sealed class SonarImageRenderer : BaseRenderer<GraphicsDeviceState>
{
#region Constructeurs

  /// <summary>
  /// Name of the pixel shader function that CreateResources compiles from Sonar.fx.
  /// </summary>
  readonly string PixelShaderEntry;

  /// <summary>
  /// Initializes a new instance of the SonarImageRenderer class.
  /// </summary>
  public SonarImageRenderer(eSonarChannel channel) : base()
  {
    // The port channel uses the port variant of the pixel shader. Every other channel uses
    // PShader5.
    if (channel == eSonarChannel.SidescanPort)
    {

      PixelShaderEntry = "PShader5Port";
    }
    else
    {
      PixelShaderEntry = "PShader5";
    }
  }
#endregion
#region Private / Protected

  private static string ReadTextFromAssembly(string entry)
  {
    // If no resource has this name, GetManifestResourceStream returns null and the StreamReader
    // constructor throws.
    using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(entry))
    using (var reader = new System.IO.StreamReader(stream))
    {
      return reader.ReadToEnd();
    }
  }

  Texture2D _textureSidescan;
  SamplerState _samplerstateSidescan;
  ShaderResourceView _textureviewSidescan;

  /// <summary>
  /// Gain-curve lookup texture, view and sampler. LoadGainCurve rebuilds them, and Render binds
  /// them to pixel slot 2.
  /// </summary>
  Texture1D _wfLUTTexture;
  SamplerState _wfLUTSampler;
  ShaderResourceView _wfLUTSRV;
  /// <summary>
  /// Index count passed to DrawIndexed in Render.
  /// </summary>
  int _numSonarIndices;
  SharpDX.Direct3D11.Buffer _sonarIndices;
  InputLayout _sonarInputLayout;

  DebugShadows _debugShadows;
  /// <summary>
  /// Palette lookup texture, view and sampler. UploadPalette rebuilds them, and Render binds them
  /// to pixel slot 3.
  /// </summary>
  Texture1D _sidescanLUTTexture;
  SamplerState _sidescanLUTSampler;
  ShaderResourceView _sidescanLUTSRV;

  /// <summary>
  /// GPU copy of _sonarData, refreshed at the start of each draw and bound to slot 0 of both
  /// shaders.
  /// </summary>
  Buffer _cbSonarData;
  TransformBuffer _sonarData;
  /// <summary>
  /// GPU copy of _waterFall. CreateResources binds it once to pixel slot 1, and UpdateTransform
  /// refreshes it.
  /// </summary>
  SharpDX.Direct3D11.Buffer _cbMicronavData;
  SurveyVector _waterFall;

  PixelShader _sonarPixelShader;

  SideScanBackPropogation _sidescan;

  SamplerState _sampler;

  VertexBufferBinding _vbBinding;

  VertexShader _sonarVertexShader;

  Buffer _waterFallVB;

  TwoPassEffectRenderer _navPointGeometryShader;

  /// <summary>
  /// Passed to the accumulator's GetShadeTexture on every Render.
  /// </summary>
  double _tvgOffset;

  float gain;

  /// <summary>
  /// Strength of the second pass in Render; at or below 1e-6 that pass is skipped.
  /// </summary>
  float _fadeAmount;

  public double GetTimeOffset()
  {
    return _tvgOffset;
  }

  public void SetTimeOffset(double tvgOffset)
  {
    _tvgOffset = tvgOffset;
  }

  public float GetGain()
  {
    return gain;
  }

  public void SetGain(float t)
  {
    gain = t;
  }

  /// <summary>
  /// Position and attitude go into _waterFall, and Z becomes the lookup's range scale times 50 (a
  /// scale of 2 gives 100). With a null lookup, Z keeps its previous value. The buffer is uploaded
  /// at once, unlike _sonarData, and the two-pass renderer is then replaced, which disposes the old
  /// one.
  /// </summary>
  internal void UpdateTransform(float x, float y, float pitch, float roll, ColourLookupTable lookup)
  {
    _waterFall.X = x;
    _waterFall.Y = y;
    _waterFall.Roll = roll;
    _waterFall.Pitch = pitch;

    if (lookup != null)
    {
      _waterFall.Z = lookup.rangeScale * 50f;
    }

    GetDeviceState().Device.ImmediateContext.UpdateSubresource(ref _waterFall, _cbMicronavData);

    BufferHelper.DisposeAndSet(ref _navPointGeometryShader, new TwoPassEffectRenderer(GetDeviceState()));
  }

  /// <summary>
  /// The channel's colour table keeps only its range scale, not the tone curves it was made from,
  /// so there is no palette to load from it here; the palette comes through UploadPalette.
  /// </summary>
  internal void InitializePalette(ColourLookupTable lookup)
  {
  }

  public void SetShaderViewport(float x, float y, float width, float height)
  {
    // Like the other setters below, this only changes the CPU copy; the shaders see it when Render
    // next uploads _sonarData.
    _sonarData.SetTransform(x, y, width, height);
  }

  public void SetShaderRange(float depthOffset, float depthRange)
  {
    // CreateResources starts these at float.MinValue and float.MaxValue.
    _sonarData.Reserved7 = depthOffset;
    _sonarData.Reserved8 = depthRange;
  }

  internal void LoadGainCurve(float[] buffer)
  {
    // The previous texture, view and sampler are released before new ones are made, so repeated
    // calls do not leak GPU objects.
    BufferHelper.SafeDispose(ref _wfLUTTexture);
    BufferHelper.SafeDispose(ref _wfLUTSRV);
    BufferHelper.SafeDispose(ref _wfLUTSampler);

    // Load gain curve as texture1d
    using (var lutStream = new DataStream(buffer.Length * 4, true, true))
    {
      lutStream.WriteRange(buffer);
      _wfLUTTexture = new SharpDX.Direct3D11.Texture1D(GetDeviceState().Device, new Texture1DDescription()
      {
        Width = buffer.Length,
        MipLevels = 1,
        Format = Format.R32_Float,
        BindFlags = BindFlags.ShaderResource,
        Usage = ResourceUsage.Default,
        CpuAccessFlags = CpuAccessFlags.None,
        OptionFlags = ResourceOptionFlags.None,
        ArraySize = 1
      }, new DataStream[] { lutStream });
    }

    _wfLUTSRV = new ShaderResourceView(GetDeviceState().Device, _wfLUTTexture);

    // Setup the sampler
    _wfLUTSampler = new SamplerState(GetDeviceState().Device, new SamplerStateDescription()
    {
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      BorderColor = new Color4(0f, 0f, 0f, 0f),
      ComparisonFunction = Comparison.Never,
      Filter = Filter.MinMagMipLinear,
      MaximumAnisotropy = 16,
      MaximumLod = float.MaxValue,
      MinimumLod = 0,
      MipLodBias = 0,
    });
  }

  public void ApplyGainParams(int sizeX, int sizeY, float scrollSpeed, float scanInc)
  {
    // Kept for Render, which runs the second pass only while this is above 1e-6.
    _fadeAmount = scanInc;

    // The integer sizes are divided as floats, so fractions survive. A sizeX of 512 gives 2, and a
    // sizeY of 256 gives 1 + 2 = 3.
    _sonarData.Reserved4 = sizeX / 256.0f;
    _sonarData.Reserved5 = 1f + (sizeY / 128.0f);

    _sonarData.Reserved9 = scrollSpeed;
  }

  public void SetSampleRange(int micronavCapacity, int micronavStart)
  {
    _sonarData.Reserved13 = micronavCapacity;
    _sonarData.Reserved14 = micronavStart;
  }

  public void SetOffsets(float tile, float cpl)
  {
    _sonarData.Reserved2 = tile;
    _sonarData.Reserved3 = cpl;
  }

  internal unsafe void UploadGeometry(VertexData2[] vertices, uint[] indices)
  {
    // Both buffers are released first, so when there is no device or no vertices, no mesh buffers
    // remain afterwards.
    BufferHelper.SafeDispose(ref _sonarIndices);
    BufferHelper.SafeDispose(ref _waterFallVB);

    if (GetDeviceState()?.Device != null && vertices.Length != 0)
    {
      var device = GetDeviceState().Device;
      var deviceContext = device.ImmediateContext;

      // Dynamic usage with CPU write access allows the WriteDiscard map below. The stride is the
      // unmanaged size of VertexData2.
      _waterFallVB = new Buffer(device, new BufferDescription(
        vertices.Length * sizeof(VertexData2),
        ResourceUsage.Dynamic,
        BindFlags.VertexBuffer,
        CpuAccessFlags.Write,
        ResourceOptionFlags.None,
        sizeof(VertexData2)));

      DataStream vertexStream;
      // WriteDiscard hands back fresh memory. The vertices are written back to back, and the
      // stream is disposed before the unmap.
      deviceContext.MapSubresource(_waterFallVB, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out vertexStream);
      foreach (var vertex in vertices)
      {
        vertexStream.Write(vertex);
      }
      vertexStream.Dispose();
      deviceContext.UnmapSubresource(_waterFallVB, 0);

      // The binding is stored because Render sets the vertex and index buffers again on every
      // frame.
      _vbBinding = new VertexBufferBinding(_waterFallVB, Utilities.SizeOf<VertexData2>(), 0);
      deviceContext.InputAssembler.SetVertexBuffers(0, _vbBinding);

      // The indices are 32-bit, matching the R32_UInt format used in both SetIndexBuffer calls.
      _sonarIndices = Buffer.Create(device, BindFlags.IndexBuffer, indices, 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
      deviceContext.InputAssembler.SetIndexBuffer(_sonarIndices, Format.R32_UInt, 0);
    }

    _numSonarIndices = indices.Length;
  }

  internal void ProcessSamples(byte[] data, int height, int scan_width, int sidescan_width, bool snvPort, bool neg)
  {
    if (data != null)
    {
      // Port rows go through _debugShadows into the accumulator's texture (0, 0); other rows go
      // straight into the accumulator. Both paths then append a pan slice, and null data does
      // nothing.
      if (snvPort)
      {
        _debugShadows.AddSidescan(data, _sidescan.GetTexture(0, 0), height, scan_width, sidescan_width, neg);
      }
      else
      {

        _sidescan.AddSidescan(data, sidescan_width, 0);
      }
      _sidescan.AddPanSlice(sidescan_width, 0);
    }
  }

  internal void UploadPalette(System.Windows.Media.Color[] colormap)
  {
    BufferHelper.SafeDispose(ref _sidescanLUTSampler);
    BufferHelper.SafeDispose(ref _sidescanLUTSRV);
    BufferHelper.SafeDispose(ref _sidescanLUTTexture);

    // Each colour is written as four bytes in R, G, B, A order, which matches R8G8B8A8_UNorm,
    // giving one texel per palette entry.
    using (var lutStream = new DataStream(colormap.Length * 4, true, true))
    {
      foreach (var color in colormap)
      {
        lutStream.Write(color.R);
        lutStream.Write(color.G);
        lutStream.Write(color.B);
        lutStream.Write(color.A);
      }

      _sidescanLUTTexture = new SharpDX.Direct3D11.Texture1D(GetDeviceState().Device, new Texture1DDescription()
      {
        Width = colormap.Length,
        MipLevels = 1,
        Format = Format.R8G8B8A8_UNorm,
        BindFlags = BindFlags.ShaderResource,
        Usage = ResourceUsage.Default,
        CpuAccessFlags = CpuAccessFlags.None,
        OptionFlags = ResourceOptionFlags.None,
        ArraySize = 1
      }, new DataStream[] { lutStream });
    }

    _sidescanLUTSRV = new ShaderResourceView(GetDeviceState().Device, _sidescanLUTTexture);

    // Setup the sampler
    _sidescanLUTSampler = new SamplerState(GetDeviceState().Device, new SamplerStateDescription()
    {
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      BorderColor = new Color4(0f, 0f, 0f, 0f),
      ComparisonFunction = Comparison.Never,
      Filter = Filter.MinMagMipLinear,
      MaximumAnisotropy = 16,
      MaximumLod = float.MaxValue,
      MinimumLod = 0,
      MipLodBias = 0,
    });

  }

  internal void InitializePipeline(
    int sidescanTextureDepth,
    int startTrimPixels,
    int endTrimPixels)
  {
    // The accumulator is built from the given texture depth and trim widths, with the remaining
    // arguments passed as they stand.
    _sidescan = new SideScanBackPropogation(GetDeviceState(), new RowBinner(sidescanTextureDepth), sidescanTextureDepth, 3, startTrimPixels, endTrimPixels, 2, 2, new[] { 1.5f, 0.8f, 0.5f });
    _debugShadows = new DebugShadows(GetDeviceState());

    // The old sampler is released before it is replaced, so the call can repeat.
    BufferHelper.SafeDispose(ref _sampler);
    _sampler = new SamplerState(GetDeviceState().Device, new SamplerStateDescription()
    {
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      BorderColor = new Color4(0f, 0f, 0f, 0f),
      ComparisonFunction = Comparison.Never,
      Filter = Filter.MinMagMipLinear,
      MaximumAnisotropy = 16,
      MaximumLod = float.MaxValue,
      MinimumLod = 0,
      MipLodBias = 0,
    });
  }

#endregion

  protected override void CreateResources()
  {
    // The CPU-side defaults are set before the device check, so the setters work even when no
    // device exists.
    _sonarData = new TransformBuffer()
    {
      transform = SharpDX.Matrix.Identity,
      Reserved1 = 1f,
      Reserved4 = 0f,
      Reserved5 = 1f,
      Reserved6 = 1f,
      Reserved7 = float.MinValue,
      Reserved8 = float.MaxValue,
    };

    if (GetDeviceState() != null)
    {

      var device = GetDeviceState().Device;
      var deviceContext = device.ImmediateContext;

      // Compile Vertex and Pixel shaders
      var sonarShaderCode = ReadTextFromAssembly("LorroZo.Resources.Shaders.Sonar.fx");
      // The input layout reads a float4 at offset 0, a float3 at 16, a float2 at 28, a float at 36
      // and two uints at 40 and 44, 48 bytes in all. These offsets assume VertexData2 stores its
      // fields in that order and size.
      using (var vertexShaderByteCode = ShaderBytecode.Compile(sonarShaderCode, "VShader5", "vs_5_0", ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
      {
        _sonarVertexShader = new VertexShader(device, vertexShaderByteCode);
        _sonarInputLayout = new InputLayout(device, ShaderSignature.GetInputSignature(vertexShaderByteCode), new[]
        {
                new InputElement("POSITION", 0, Format.R32G32B32A32_Float, 0, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32B32_Float, 16, 0),
                new InputElement("TEXCOORD", 1, Format.R32G32_Float, 28, 0),
                new InputElement("TEXCOORD", 2, Format.R32_Float, 36, 0),
                new InputElement("TEXCOORD", 3, Format.R32_UInt, 40, 0),
                new InputElement("TEXCOORD", 4, Format.R32_UInt, 44, 0),
        });
      }

      // The entry point chosen in the constructor selects the port or the default pixel shader.
      using (var sonarPixelShaderByteCode = ShaderBytecode.Compile(sonarShaderCode, PixelShaderEntry, "ps_5_0", ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
      {
        _sonarPixelShader = new PixelShader(device, sonarPixelShaderByteCode);
      }

      // Both constant buffers use Default usage with no CPU access, so they are filled through
      // UpdateSubresource rather than mapping.
      _cbSonarData = new Buffer(device, Utilities.SizeOf<TransformBuffer>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
      _cbMicronavData = new Buffer(device, Utilities.SizeOf<SurveyVector>(), ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);

      // Render never sets pixel slot 1 again; it relies on this binding.
      deviceContext.PixelShader.SetConstantBuffer(1, _cbMicronavData);
    }
  }

  protected override void ReleaseResources()
  {
    BufferHelper.DisposeAndSet(ref _sampler, null);

    BufferHelper.DisposeAndSet(ref _sidescan, null);
    BufferHelper.DisposeAndSet(ref _debugShadows, null);

    BufferHelper.DisposeAndSet(ref _samplerstateSidescan, null);
    BufferHelper.DisposeAndSet(ref _textureviewSidescan, null);
    BufferHelper.DisposeAndSet(ref _textureSidescan, null);

    BufferHelper.DisposeAndSet(ref _wfLUTSampler, null);
    BufferHelper.DisposeAndSet(ref _wfLUTSRV, null);
    BufferHelper.DisposeAndSet(ref _wfLUTTexture, null);

    BufferHelper.DisposeAndSet(ref _sidescanLUTSampler, null);
    BufferHelper.DisposeAndSet(ref _sidescanLUTSRV, null);
    BufferHelper.DisposeAndSet(ref _sidescanLUTTexture, null);

    BufferHelper.DisposeAndSet(ref _cbMicronavData, null);
    BufferHelper.DisposeAndSet(ref _cbSonarData, null);

    BufferHelper.DisposeAndSet(ref _waterFallVB, null);
    BufferHelper.DisposeAndSet(ref _sonarIndices, null);

    BufferHelper.DisposeAndSet(ref _sonarPixelShader, null);
    BufferHelper.DisposeAndSet(ref _sonarInputLayout, null);
    BufferHelper.DisposeAndSet(ref _sonarVertexShader, null);

    _debugShadows?.Dispose();
    _sidescan?.Dispose();
    _navPointGeometryShader?.Dispose();
  }

  public override void Render(TimingEventArgs args)
  {
    // The accumulator supplies the shade and raw views for the current time offset and a fade
    // value. The fade goes into Reserved1 before the upload below, so this frame's draw uses it.
    _sidescan.GetShadeTexture((float)GetTimeOffset(), out ShaderResourceView shadeSRV, out ShaderResourceView rawSRV, out float shadeFade, 0);

    _sonarData.Reserved1 = shadeFade;

    GetDeviceState().Device.ImmediateContext.OutputMerger.SetTargets(GetDeviceState().RenderTargetView);

    GetDeviceState().Device.ImmediateContext.PixelShader.SetShaderResource(0, shadeSRV);
    GetDeviceState().Device.ImmediateContext.PixelShader.SetShaderResource(1, rawSRV);

    GetDeviceState().Device.ImmediateContext.PixelShader.SetSampler(0, _sampler);

    GetDeviceState().Device.ImmediateContext.PixelShader.SetShaderResource(2, _wfLUTSRV);
    GetDeviceState().Device.ImmediateContext.PixelShader.SetSampler(2, _wfLUTSampler);

    GetDeviceState().Device.ImmediateContext.PixelShader.SetShaderResource(3, _sidescanLUTSRV);
    GetDeviceState().Device.ImmediateContext.PixelShader.SetSampler(3, _sidescanLUTSampler);

    GetDeviceState().Device.ImmediateContext.PixelShader.SetShaderResource(4, _textureviewSidescan);
    GetDeviceState().Device.ImmediateContext.PixelShader.SetSampler(4, _samplerstateSidescan);

    GetDeviceState().Device.ImmediateContext.InputAssembler.InputLayout = _sonarInputLayout;
    GetDeviceState().Device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;

    GetDeviceState().Device.ImmediateContext.VertexShader.Set(_sonarVertexShader);
    GetDeviceState().Device.ImmediateContext.PixelShader.Set(_sonarPixelShader);

    // The upload happens after every change to _sonarData, including the fade value above, and the
    // same buffer serves slot 0 of both shaders.
    GetDeviceState().Device.ImmediateContext.UpdateSubresource(ref _sonarData, _cbSonarData);
    GetDeviceState().Device.ImmediateContext.VertexShader.SetConstantBuffer(0, _cbSonarData);
    GetDeviceState().Device.ImmediateContext.PixelShader.SetConstantBuffer(0, _cbSonarData);

    GetDeviceState().Device.ImmediateContext.InputAssembler.SetVertexBuffers(0, _vbBinding);
    GetDeviceState().Device.ImmediateContext.InputAssembler.SetIndexBuffer(_sonarIndices, Format.R32_UInt, 0);

    // The target is cleared to white before the draw, so any pixels the mesh does not cover stay
    // white.
    GetDeviceState().Device.ImmediateContext.ClearRenderTargetView(GetDeviceState().RenderTargetView, SharpDX.Color.White);
    GetDeviceState().Device.ImmediateContext.DrawIndexed(_numSonarIndices, 0, 0);

    // The second pass receives the render target, its view and its shader view, the constant 2,
    // and the fade amount.
    if (_fadeAmount > 0.000001)
    {
      _navPointGeometryShader.Render(GetDeviceState().RenderTarget, GetDeviceState().RenderTargetView, GetDeviceState().RenderTargetShaderResourceView, 2, _fadeAmount);
    }
  }

}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;

/// <summary>
/// Draws a source texture into a half-size intermediate target with one pixel shader, then draws
/// that result into a full-size output target with a second shader, and copies the output into the
/// caller's back buffer.
/// </summary>
internal sealed class MosaicRenderer : IDisposable
{
    #region Internal Class Variables

    /// <summary>An input layout for the texture that is drawn to the screen.</summary>
    private InputLayout _textureInputLayout;

    /// <summary>Shader to draw the sidescan texture to the screen.</summary>
    private PixelShader _texturePixelShader;
    /// <summary>
    /// Second-pass shader, which reads the half-size intermediate texture bound at slot 1.
    /// </summary>
    private PixelShader _texturePixelShaderQ2;

    /// <summary>Pass through shader.</summary>
    private VertexShader _textureVertexShader;

    /// <summary>Rendering Device</summary>
    private GraphicsDeviceState _internalDirectXHelper;

    /// <summary>Sampler state</summary>
    private SamplerState _samplerState;

    /// <summary>Vertex Buffer</summary>
    private Buffer _vertexBufferForScreenQuad;
    /// <summary>
    /// Binds the quad vertex buffer with a stride of one VertexData and an offset of zero.
    /// </summary>
    private VertexBufferBinding _vertexBufferBindingForScreenQuad;
    private Buffer _indexBufferForScreenQuad;

    /// <summary>Surface</summary>
    private SharpDX.Direct3D11.RenderTargetView _backBufferSurfaceData;
    private Texture2D _backBuffer;
    private SharpDX.Direct3D11.ShaderResourceView _backBufferView;
    /// <summary>
    /// Half-size intermediate target written by the first pass and read by the second pass.
    /// </summary>
    private SharpDX.Direct3D11.RenderTargetView _backBufferDataQ2;
    private Texture2D _backBufferQ2;
    private SharpDX.Direct3D11.ShaderResourceView _backBufferViewQ2;
    private int _width;
    private int _height;
    #endregion Internal Class Variables

    #region Constructors

    /// <summary>
    /// Registers for viewport changes before compiling the shaders, so every later viewport change
    /// reaches Resize. Resize must still run once before Render, because the targets start out
    /// null.
    /// </summary>
    internal MosaicRenderer(GraphicsDeviceState deviceAndStateCache)
    {
        _internalDirectXHelper = deviceAndStateCache;
        _internalDirectXHelper.AddViewportChangedHandler(new EventHandler<TimingEventArgs>(OnDirectXHelperRecreated));
        InitializeEffect();
    }

    public Texture2D GetOutputTexture()
    {
        return _backBuffer;
    }
    public RenderTargetView GetOutputTargetView()
    {
        return _backBufferSurfaceData;
    }
    public ShaderResourceView GetOutputResourceView()
    {
        return _backBufferView;
    }
    /// <summary>
    /// Rebuilds both targets at the given size, disposing the ones they replace. The half-size pair
    /// uses integer division, so a width of 801 gives 400.
    /// </summary>
    public void Resize(int width, int height)
    {
        SharpDX.DXGI.SampleDescription sampleDesc = new SharpDX.DXGI.SampleDescription(1, 0);

        // The width and height cannot be zero.
        if (width < 1)
        {
            // A zero-sized texture cannot be created, so the size is rejected before any target is
            // replaced.
            throw new ArgumentOutOfRangeException("width");
        }
        if (height < 1)
        {
            throw new ArgumentOutOfRangeException("height");
        }

        _width = width;
        _height = height;

        // Fill out the description.
        var description = new Texture2DDescription
        {

            // The texture is rendered to and then read by a shader.
            BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget,

            // 8-bit BGRA format.
            Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,

            // Dimensions of the texture.
            Width = _width,
            Height = _height,

            // A single mip level (the full resolution image only).
            MipLevels = 1,

            // Multi-sampling paramters.  This represent full scene anti-Aliasing settings used by the texture.
            // We are not generating a AA texture here so there is a single sample with a quality of 0.
            SampleDescription = sampleDesc,

            // How a texture is to be read or written to.  Default implies read-write access by the GPU.
            Usage = ResourceUsage.Default,

            // Texture options.  We are not using any options so this can be left as none.
            OptionFlags = ResourceOptionFlags.None,
            CpuAccessFlags = CpuAccessFlags.None,

            // Array size.  The one is a number of textures in an array of textures.  An array of textures is its own
            // topic that is not covered here.
            ArraySize = 1,
        };

        // For an input of 1, the half size becomes 0, and the texture creation then fails even
        // though the checks above passed.
        BufferHelper.DisposeAndSet(ref _backBufferQ2, new Texture2D(_internalDirectXHelper.Device, new Texture2DDescription
        {
            // The texture is rendered to and then read by a shader.
            BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget,

            // 8-bit BGRA format.
            Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,

            // Dimensions of the texture
            Width = (_width / 2),
            Height = (_height / 2),

            // A single mip level (the full resolution image only).
            MipLevels = 1,

            // Multi-sampling paramters.  This represent full scene anti-Aliasing settings used by the texture.
            // We are not generating a AA texture here so there is a single sample with a quality of 0.
            SampleDescription = sampleDesc,

            // How a texture is to be read or written to.  Default implies read-write access by the GPU.
            Usage = ResourceUsage.Default,

            // Texture options.  We are not using any options so this can be left as none.
            OptionFlags = ResourceOptionFlags.None,
            CpuAccessFlags = CpuAccessFlags.None,

            // Array size.  The one is a number of textures in an array of textures.  An array of textures is its own
            // topic that is not covered here.
            ArraySize = 1,
        }));
        // Each view is rebuilt after its texture, because the old view still refers to the
        // disposed texture.
        BufferHelper.DisposeAndSet(ref _backBufferDataQ2, new RenderTargetView(_internalDirectXHelper.Device, _backBufferQ2));
        BufferHelper.DisposeAndSet(ref _backBufferViewQ2, new ShaderResourceView(_internalDirectXHelper.Device, _backBufferQ2));

        BufferHelper.DisposeAndSet(ref _backBuffer, new Texture2D(_internalDirectXHelper.Device, description));
        BufferHelper.DisposeAndSet(ref _backBufferSurfaceData, new RenderTargetView(_internalDirectXHelper.Device, _backBuffer));
        BufferHelper.DisposeAndSet(ref _backBufferView, new ShaderResourceView(_internalDirectXHelper.Device, _backBuffer));
    }
    #endregion

    /// <summary>
    /// An IDispose.dispose implementation includes disposing of all members that need it.
    /// </summary>
    public void Dispose()
    {
        BufferHelper.DisposeAndSet(ref _samplerState, null);
        BufferHelper.DisposeAndSet(ref _indexBufferForScreenQuad, null);
        BufferHelper.DisposeAndSet(ref _vertexBufferForScreenQuad, null);
        BufferHelper.DisposeAndSet(ref _texturePixelShader, null);
        BufferHelper.DisposeAndSet(ref _texturePixelShaderQ2, null);
        BufferHelper.DisposeAndSet(ref _textureInputLayout, null);
        BufferHelper.DisposeAndSet(ref _textureVertexShader, null);
        BufferHelper.DisposeAndSet(ref _backBuffer, null);
        BufferHelper.DisposeAndSet(ref _backBufferSurfaceData, null);
        BufferHelper.DisposeAndSet(ref _backBufferView, null);
        BufferHelper.DisposeAndSet(ref _backBufferQ2, null);
        BufferHelper.DisposeAndSet(ref _backBufferDataQ2, null);
        BufferHelper.DisposeAndSet(ref _backBufferViewQ2, null);
        _internalDirectXHelper = null;
    }

    /// <summary>
    /// Delegate used to be notified when the viewport size changes.
    /// </summary>
    /// <param name="sender">The object that sent the notification.</param>
    /// <param name="e">Event args for the event.</param>
    private void OnDirectXHelperRecreated(object sender, TimingEventArgs e)
    {
        // A disposed renderer no longer has a device to rebuild its targets on.
        if (_internalDirectXHelper == null)
        {
            return;
        }
        // The float viewport size is truncated to whole pixels.
        Resize((int)e.GetViewportSize().Width, (int)e.GetViewportSize().Height);
    }

    private void InitializeEffect()
    {
        #region Texture drawing

        string shaderSource = Views.MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303898232));

        // The bytecode is disposed in the finally block, whether or not the shader or the input
        // layout could be built from it.
        CompilationResult textureVertexByteCode =

                ShaderBytecode.Compile(shaderSource, "TextureVertexShader", "vs_5_0", ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311));
        try
        {
            _textureVertexShader = new VertexShader(_internalDirectXHelper.Device, textureVertexByteCode);
            var vertexShaderSignature = ShaderSignature.GetInputSignature(textureVertexByteCode);
            // POSITION takes the first 16 bytes as four floats, and TEXCOORD starts at byte offset
            // 16 as two floats. These offsets must match the VertexData layout.
            var inputElements = new[]
            {
                new InputElement("POSITION",    0, SharpDX.DXGI.Format.R32G32B32A32_Float,0,   0),
                new InputElement("TEXCOORD",    0, SharpDX.DXGI.Format.R32G32_Float,16,  0),
            };
            _textureInputLayout = new InputLayout(_internalDirectXHelper.Device, vertexShaderSignature, inputElements);
        }
        finally
        {
            if (textureVertexByteCode != null)
            {
                textureVertexByteCode.Dispose();
            }
        }
        // Pixel Shaders

        using (CompilationResult textureShader = ShaderBytecode.Compile(shaderSource, "TexturePixelShader", "ps_5_0", ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            _texturePixelShader = new PixelShader(_internalDirectXHelper.Device, textureShader);
        }

        using (CompilationResult textureShader = ShaderBytecode.Compile(shaderSource, "TexturePixelShaderQ2", "ps_5_0", ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            _texturePixelShaderQ2 = new PixelShader(_internalDirectXHelper.Device, textureShader);
        }

        // A full-screen quad in clip space. Its texture V runs from 1 at the bottom to 0 at the
        // top, so the image is not drawn upside down.
        var vertices = new List<VertexData>() {

                new VertexData(-1, -1, 0, 1),
                new VertexData(1, -1, 1, 1),
                new VertexData(1, 1, 1, 0),
                new VertexData(-1, 1, 0, 0)


            };
        // Two triangles, 2-1-0 and 3-2-0, which together cover the quad.
        var indicies = new List<uint>(){2, 1,0, 3,2,0};

        _vertexBufferForScreenQuad = Buffer.Create(_internalDirectXHelper.Device, BindFlags.VertexBuffer, vertices.ToArray());
        _vertexBufferBindingForScreenQuad = new VertexBufferBinding(_vertexBufferForScreenQuad, SharpDX.Utilities.SizeOf<VertexData>(), 0);
        _indexBufferForScreenQuad = Buffer.Create(_internalDirectXHelper.Device, BindFlags.IndexBuffer, indicies.ToArray());

        // Sampler
        _samplerState = new SamplerState(_internalDirectXHelper.Device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Wrap,
            AddressW = TextureAddressMode.Wrap,
            BorderColor = new Color4(0, 0, 0, 0),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 1,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0,
        });

        #endregion
    }
    /// <summary>
    /// Sets the full-size viewport and output target, then clears the target to transparent black.
    /// </summary>
    public void PrepareOutputTarget()
    {
        _internalDirectXHelper.Device.ImmediateContext.Rasterizer.SetViewports(new SharpDX.Mathematics.Interop.RawViewportF[] { new ViewportF(0, 0, _width, _height, 0.0f, 1.0f) }, 1);
        _internalDirectXHelper.Device.ImmediateContext.OutputMerger.SetTargets(_backBufferSurfaceData);
        _internalDirectXHelper.Device.ImmediateContext.ClearRenderTargetView(GetOutputTargetView(), new Color4(0f, 0f, 0f, 0f));
    }

    /// <summary>
    /// The backBuffer receives the copy of the full-size output, and surface is not used. Resize
    /// must already have run, so that the targets exist.
    /// </summary>
    public void Render(Texture2D backBuffer, RenderTargetView surface, ShaderResourceView texture2DView)
    {
        DeviceContext context = _internalDirectXHelper.Device.ImmediateContext;
        // The viewport matches the half-size target, so the first pass draws to the whole of that
        // target.
        _internalDirectXHelper.Device.ImmediateContext.Rasterizer.SetViewports(new SharpDX.Mathematics.Interop.RawViewportF[] { new ViewportF(0, 0, _width/2, _height/2, 0.0f, 1.0f) }, 1);
        _internalDirectXHelper.Device.ImmediateContext.OutputMerger.SetTargets(_backBufferDataQ2);
        _internalDirectXHelper.Device.ImmediateContext.ClearRenderTargetView(_backBufferDataQ2, new Color4(0f, 0f, 0f, 0f));
        context.PixelShader.SetShaderResource(0, texture2DView);
        context.PixelShader.SetSampler(0, _samplerState);
        context.VertexShader.Set(_textureVertexShader);
        context.PixelShader.Set(_texturePixelShader);
        context.InputAssembler.InputLayout = _textureInputLayout;
        context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
        context.InputAssembler.SetVertexBuffers(0, _vertexBufferBindingForScreenQuad);
        context.InputAssembler.SetIndexBuffer(_indexBufferForScreenQuad, SharpDX.DXGI.Format.R32_UInt, 0);
        context.DrawIndexed(6, 0, 0);

        // Draw Q2
        this.PrepareOutputTarget();
        // Only the pixel shader and slot 1 change. The vertex, input and sampler state set above
        // are still bound.
        context.PixelShader.Set(_texturePixelShaderQ2);
        context.PixelShader.SetShaderResource(1, _backBufferViewQ2);
        context.DrawIndexed(6, 0, 0);

        // Unset everything
        context.PixelShader.SetShaderResource(0, null);
        // The half-size view is unbound so that the next frame can bind it as a render target
        // again.
        context.PixelShader.SetShaderResource(1, null);
        // CopyResource requires both textures to have the same size and format.
        context.CopyResource(GetOutputTexture(), backBuffer);
        _internalDirectXHelper.QueueBuffer();
    }
} // End MosaicRenderer Class

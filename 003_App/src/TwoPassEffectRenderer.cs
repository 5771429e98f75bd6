/*
 * Applies a full-screen Direct3D 11 effect in two directional passes and blends the result into a
 * caller's render target. The constructor runs Initialize to build the constant buffer, the
 * shaders, a full-screen quad and a clamping sampler, and it registers a viewport handler that
 * calls Resize. Resize recreates two same-sized intermediate textures, each with a render-target
 * view and a shader-resource view. Render copies the source into one texture, draws a
 * horizontal-step pass into the other, then a vertical-step pass back, recopies the source, and
 * feeds both images to a combine shader that writes the target. Render relies on Resize having
 * created the intermediate textures; Dispose releases every GPU object and drops the device state.
 */
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;

internal sealed class TwoPassEffectRenderer : IDisposable
{
    private Buffer indexBuffer; //Index buffer
    private InputLayout inputLayout;
    private PixelShader combineShader;
    private GraphicsDeviceState deviceState;
    private SamplerState sampler;
    private Buffer vertexBuffer; //Vertex buffer
    private VertexBufferBinding vertexBinding; //Vertex buffer binding
    private VertexShader vertexShader;
    /// <summary>
    /// currentTexture and previousTexture are the two intermediate images. Render alternates which
    /// one is written and which is sampled, and Direct3D will not let one texture be bound as input
    /// and output at the same time.
    /// </summary>
    private RenderTargetView currentTarget; // current state
    private Texture2D currentTexture; // stores the current state
    private ShaderResourceView currentResource; //stores the current state
    private RenderTargetView previousTarget; // last state
    private Texture2D previousTexture; // stores the previous state
    private ShaderResourceView previousResource; //stores the previous state
    private Buffer constantBuffer;
    /// <summary>
    /// CPU copy of the pixel-stage constant buffer. Render sets Red and Green to the per-pass texel
    /// step, Blue to the scale and Position to the shader index, then uploads it with
    /// UpdateSubresource before each pass.
    /// </summary>
    private ColourStop effectConstants;
    private int targetWidth;
    private int targetHeight;
    /// <summary>
    /// Distance in texture coordinates between neighbouring pixels, set in Resize; a width of 800
    /// gives 1/800 = 0.00125.
    /// </summary>
    private float texelWidth;
    private float texelHeight;
    /// <summary>
    /// Pass pixel shaders in compile order; Render picks one by shaderIndex.
    /// </summary>
    private List<PixelShader> passShaders;

    internal TwoPassEffectRenderer(GraphicsDeviceState state)
    {
        deviceState = state;
        // The null check makes viewport events that arrive after Dispose do nothing. The viewport
        // size is cast to int, so fractional parts are truncated.
        deviceState.AddViewportChangedHandler((object sender, TimingEventArgs args) => { if (deviceState != null) Resize((int)args.GetViewportSize().Width, (int)args.GetViewportSize().Height); });
        // The constructor does not call Resize, so the intermediate textures only exist after the
        // first viewport change.
        Initialize();
    }

    public void Resize(int width, int height)
    {
        SampleDescription sampleDescription = new SampleDescription(1, 0);
        // Sizes below 1 throw before any field changes, so the existing intermediate textures stay
        // usable.
        if (width < 1) throw new ArgumentOutOfRangeException(StringTable.Lookup(303898198));
        if (height < 1) throw new ArgumentOutOfRangeException(StringTable.Lookup(303898221));
        targetWidth = width;
        targetHeight = height;
        texelWidth = 1f / targetWidth;
        texelHeight = 1f / targetHeight;
        deviceState.Device.ImmediateContext.UpdateSubresource(ref effectConstants, constantBuffer);
        Texture2DDescription description;
        // Single-sample, one mip level, BGRA8, bindable both as render target and as shader
        // resource. Render uses CopyResource on these textures, which needs the source to have the
        // same size and a compatible format.
        description = new Texture2DDescription()
        {
            BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
            Format = Format.B8G8R8A8_UNorm,
            Width = targetWidth,
            Height = targetHeight,
            MipLevels = 1,
            SampleDescription = sampleDescription,
            Usage = ResourceUsage.Default,
            OptionFlags = ResourceOptionFlags.None,
            CpuAccessFlags = CpuAccessFlags.None,
            ArraySize = 1
        };
        // Compute targets
        BufferHelper.DisposeAndSet<Texture2D>(ref previousTexture, new Texture2D(deviceState.Device, description));
        // Each view is built from the texture field assigned just before it, so the texture has to
        // be replaced first.
        BufferHelper.DisposeAndSet<RenderTargetView>(ref previousTarget, new RenderTargetView(deviceState.Device, previousTexture));
        BufferHelper.DisposeAndSet<ShaderResourceView>(ref previousResource, new ShaderResourceView(deviceState.Device, previousTexture));
        BufferHelper.DisposeAndSet<Texture2D>(ref currentTexture, new Texture2D(deviceState.Device, description));
        BufferHelper.DisposeAndSet<RenderTargetView>(ref currentTarget, new RenderTargetView(deviceState.Device, currentTexture));
        BufferHelper.DisposeAndSet<ShaderResourceView>(ref currentResource, new ShaderResourceView(deviceState.Device, currentTexture));
    }

    #region IDisposable members

    public void Dispose()
    {
        // Setting deviceState to null at the end makes the viewport handler from the constructor
        // skip Resize from then on.
        BufferHelper.DisposeAndSet<SamplerState>(ref sampler, null);
        BufferHelper.DisposeAndSet<Buffer>(ref indexBuffer, null);
        BufferHelper.DisposeAndSet<Buffer>(ref vertexBuffer, null);
        BufferHelper.DisposeAndSet<PixelShader>(ref combineShader, null);
        BufferHelper.DisposeAndSet<InputLayout>(ref inputLayout, null);
        BufferHelper.DisposeAndSet<VertexShader>(ref vertexShader, null);
        BufferHelper.DisposeAndSet<Texture2D>(ref previousTexture, null);
        BufferHelper.DisposeAndSet<RenderTargetView>(ref previousTarget, null);
        BufferHelper.DisposeAndSet<ShaderResourceView>(ref previousResource, null);
        BufferHelper.DisposeAndSet<Texture2D>(ref currentTexture, null);
        BufferHelper.DisposeAndSet<RenderTargetView>(ref currentTarget, null);
        BufferHelper.DisposeAndSet<ShaderResourceView>(ref currentResource, null);
        BufferHelper.DisposeAndSet<Buffer>(ref constantBuffer, null);
        // passShaders stays null if Initialize never reached CompilePassShaders.
        if (passShaders != null)
        {
            foreach (var shader in passShaders)
                shader.Dispose();
        }
        deviceState = null;
    }

    #endregion

    /// <summary>
    /// Compiles five entry points from the same embedded source with the same profile and adds them
    /// in order. The list position is the index Render selects by, so reordering these blocks
    /// changes which effect each shaderIndex gives.
    /// </summary>
    private void CompilePassShaders()
    {
        passShaders = new List<PixelShader>();
        string shaderSource = Views.MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303898232));
        using (CompilationResult compilationResult = ShaderBytecode.Compile(shaderSource, StringTable.Lookup(303898168),
            StringTable.Lookup(303898314), ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            // The bytecode is disposed when the using block ends; the created shader does not need
            // it.
            passShaders.Add(new PixelShader(deviceState.Device, compilationResult));
        }

        using (CompilationResult compilationResult = ShaderBytecode.Compile(shaderSource, StringTable.Lookup(303898321),
            StringTable.Lookup(303898314), ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            passShaders.Add(new PixelShader(deviceState.Device, compilationResult));
        }

        using (CompilationResult compilationResult = ShaderBytecode.Compile(shaderSource, StringTable.Lookup(303898339),
            StringTable.Lookup(303898314), ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            passShaders.Add(new PixelShader(deviceState.Device, compilationResult));
        }

        using (CompilationResult compilationResult = ShaderBytecode.Compile(shaderSource, StringTable.Lookup(303898365),
            StringTable.Lookup(303898314), ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            passShaders.Add(new PixelShader(deviceState.Device, compilationResult));
        }

        using (CompilationResult compilationResult = ShaderBytecode.Compile(shaderSource, StringTable.Lookup(303898255),
            StringTable.Lookup(303898314), ShaderFlags.None, EffectFlags.None, StringTable.Lookup(303898311)))
        {
            passShaders.Add(new PixelShader(deviceState.Device, compilationResult));
        }
    }

    /// <summary>
    /// Builds the GPU objects in a fixed order: constant buffer, vertex shader and input layout,
    /// pass shaders, combine shader, quad buffers, sampler. deviceState must already be set.
    /// </summary>
    private void Initialize()
    {
        effectConstants = new ColourStop();
        // Create our pixel stage constants buffer
        constantBuffer = new Buffer(deviceState.Device, Utilities.SizeOf<ColourStop>(),
            ResourceUsage.Default, BindFlags.ConstantBuffer,
            CpuAccessFlags.None, ResourceOptionFlags.None, 0);
        // Uploads the zeroed constants so the buffer has defined contents before any draw.
        deviceState.Device.ImmediateContext.UpdateSubresource(ref effectConstants, constantBuffer);
        string shaderSource = Views.MainWindow2.ReadEmbeddedResource(StringTable.Lookup(303898232));
        //1. Create the VertexShader so that we can bind it later to the D3D context.
        //2. We need the shader bytecode so that we can create our matching input layout.
        using (CompilationResult compilationResult = ShaderBytecode.Compile(
                   shaderSource,
                   StringTable.Lookup(303898270), StringTable.Lookup(303898263), ShaderFlags.None, EffectFlags.None,
                   StringTable.Lookup(303898311)))
        {
            vertexShader = new VertexShader(deviceState.Device, compilationResult);
            // The layout is built from this vertex shader's input signature. The first element is
            // four floats at offset 0, and the second is two floats at offset 16 (4 floats × 4
            // bytes), both in slot 0. The layout must match the memory layout of VertexData.
            inputLayout = new InputLayout(deviceState.Device,
                ShaderSignature.GetInputSignature(compilationResult),
                new[]
                {
                    new InputElement(StringTable.Lookup(303898272), 0, Format.R32G32B32A32_Float, 0, 0),
                    new InputElement(StringTable.Lookup(303898294), 0, Format.R32G32_Float, 16, 0)
                }
            );
        }

        CompilePassShaders();
        using (CompilationResult compilationResult = ShaderBytecode.Compile(
                   shaderSource,
                   StringTable.Lookup(303898433), StringTable.Lookup(303898314), ShaderFlags.None, EffectFlags.None,
                   StringTable.Lookup(303898311)))
        {
            combineShader = new PixelShader(deviceState.Device, compilationResult);
        }

        // The first two values of each vertex reach the clip-space corners (±1, ±1), so the quad
        // covers the whole viewport and every pass shades each pixel of its target.
        var vertices = new List<VertexData>
        {
            new VertexData(-1.0f, -1.0f, 0.0f, 1.0f),
            new VertexData(1.0f, -1.0f, 1.0f, 1.0f),
            new VertexData(1.0f, 1.0f, 1.0f, 0.0f),
            new VertexData(-1.0f, 1.0f, 0.0f, 0.0f)
        };
        // Two triangles share the diagonal between vertices 0 and 2 and wind the same way.
        // Together they give the six indices that DrawIndexed(6, 0, 0) consumes.
        var indices = new List<uint>
        {
            2, 1, 0,
            3, 2, 0
        };

        vertexBuffer = Buffer.Create(deviceState.Device, BindFlags.VertexBuffer, vertices.ToArray());
        // The stride is the byte size of one VertexData, so consecutive vertices are read
        // correctly.
        vertexBinding = new VertexBufferBinding(vertexBuffer, Utilities.SizeOf<VertexData>(), 0);
        indexBuffer = Buffer.Create(deviceState.Device, BindFlags.IndexBuffer, indices.ToArray());

        // Set Sampler state
        sampler = new SamplerState(deviceState.Device, new SamplerStateDescription
        {
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            BorderColor = new Color4(0.0f, 0.0f, 0.0f, 0.0f),
            ComparisonFunction = Comparison.Never,
            Filter = Filter.MinMagMipLinear,
            MaximumAnisotropy = 1,
            MaximumLod = float.MaxValue,
            MinimumLod = 0,
            MipLodBias = 0
        });
    }

    /// <summary>
    /// Draws one pass: binds and clears target, binds source at slot 0 with the sampler, and draws
    /// the quad. It relies on Render having already set the viewport, input assembler, vertex
    /// shader, pixel shader and constant buffer.
    /// </summary>
    private void DrawPass(RenderTargetView target, ShaderResourceView source)
    {
        DeviceContext context = deviceState.Device.ImmediateContext;

        // Configure pipeline to write to new image buffer, clear the buffer, configure our texture for sampling.
        context.OutputMerger.SetTargets(target);
        context.ClearRenderTargetView(target, new Color4(0.0f, 0.0f, 0.0f, 0.0f));
        context.PixelShader.SetShaderResource(0, source);
        context.PixelShader.SetSampler(0, sampler);
        context.DrawIndexed(6, 0, 0);
    }

    /// <summary>
    /// Runs both passes and the combine step; source must match the intermediate textures in size
    /// and format for CopyResource.
    /// </summary>
    public void Render(Texture2D source, RenderTargetView target, ShaderResourceView sourceView, int shaderIndex, float scale)
    {
        DeviceContext context = deviceState.Device.ImmediateContext;
        // Setup
        effectConstants.Blue = scale;
        // Position carries the unclamped shaderIndex to the shader, while the shader chosen below
        // uses the clamped value.
        effectConstants.Position = shaderIndex;
        // Common state
        context.OutputMerger.SetBlendState(null);
        // The final draw into target uses the same viewport, so target is filled exactly only when
        // it has the intermediate size.
        context.Rasterizer.SetViewports(new SharpDX.Mathematics.Interop.RawViewportF[] { (ViewportF)new Viewport(0, 0, targetWidth, targetHeight) });
        context.VertexShader.Set(vertexShader);
        context.InputAssembler.InputLayout = inputLayout;
        context.InputAssembler.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
        context.InputAssembler.SetVertexBuffers(0, vertexBinding);
        context.InputAssembler.SetIndexBuffer(indexBuffer, Format.R32_UInt, 0);
        // Clamps shaderIndex to 0 through Count − 1. With five shaders, 7 selects index 4 and −2
        // selects index 0.
        context.PixelShader.Set(passShaders[Math.Max(0, Math.Min(passShaders.Count - 1, shaderIndex))]);
        context.PixelShader.SetConstantBuffer(0, constantBuffer);
        // A pipeline pass can be created by copying previously-created texture to the staging texture,
        // then configuring the pipeline to render to another texture using that staging texture as a shader resource.
        // Do a directional pass
        context.CopyResource(source, currentTexture);
        effectConstants.Red = texelWidth;
        effectConstants.Green = 0;
        context.UpdateSubresource(ref effectConstants, constantBuffer);
        DrawPass(previousTarget, currentResource);
        // Do an orthogonal directional pass
        effectConstants.Red = 0;
        effectConstants.Green = texelHeight;
        context.UpdateSubresource(ref effectConstants, constantBuffer);
        // Second pass: the first pass's output is stepped along the height into currentTexture,
        // which then holds the two-pass result.
        DrawPass(currentTarget, previousResource);
        // previousTexture is overwritten with the untouched source, so the combine shader gets the
        // original at slot 0 and the filtered image at slot 1.
        context.CopyResource(source, previousTexture);
        // Draw to back buffer
        context.OutputMerger.SetTargets(target);
        context.ClearRenderTargetView(target, new Color4(0.0f, 0.0f, 0.0f, 0.0f));
        context.PixelShader.SetShaderResource(0, previousResource);
        context.PixelShader.SetShaderResource(1, currentResource);
        context.PixelShader.Set(combineShader);
        context.DrawIndexed(6, 0, 0);
        deviceState.QueueBuffer();
    }
}

// Stand-in for SharpDX.D3DCompiler (ShaderBytecode, CompilationResult, ShaderSignature, ShaderFlags,
// EffectFlags): the members the App calls. The HLSL compiler is native and not here, so Compile
// throws.
using System;

namespace SharpDX.D3DCompiler
{
    public enum ShaderFlags
    {
        None = 0,
    }

    public enum EffectFlags
    {
        None = 0,
    }

    public sealed class CompilationResult : IDisposable
    {
        private readonly byte[] bytecode;

        public CompilationResult(byte[] bytecode)
        {
            this.bytecode = bytecode;
        }

        public static implicit operator byte[](CompilationResult result)
        {
            return result?.bytecode;
        }

        public void Dispose()
        {
        }
    }

    public class ShaderBytecode
    {
        public static CompilationResult Compile(string shaderSource, string entryPoint, string profile, ShaderFlags shaderFlags = ShaderFlags.None, EffectFlags effectFlags = EffectFlags.None, string sourceFileName = "unknown")
        {
            throw new NotSupportedException("the stand-in for SharpDX.D3DCompiler compiles no shader");
        }
    }

    public sealed class ShaderSignature
    {
        private readonly byte[] data;

        public ShaderSignature(byte[] data)
        {
            this.data = data;
        }

        public static ShaderSignature GetInputSignature(byte[] shaderBytecode)
        {
            return new ShaderSignature(shaderBytecode);
        }

        public static implicit operator byte[](ShaderSignature signature)
        {
            return signature?.data;
        }
    }
}

// A plain stand-in for the reader of a sonar log's sample blocks: no source defines that format,
// so nothing is decoded here. The constructor throws.
using System;

public sealed class BlockReader
{
    public BlockReader(string path)
    {
        throw new NotSupportedException("the sonar log format is defined nowhere in the sources");
    }

    public byte[] ReadBlock(SonarSample sample, int width, int rows)
    {
        throw new NotSupportedException();
    }
}

/*
 * Maps record start offsets to record lengths for a data file, using an index file beside it. The
 * index file is named from the data file's base name plus a looked-up suffix. Each index entry is
 * two 32-bit integers, and only the byte-swapped second one is used, as a start offset.
 */
using System.Collections.Generic;
using System.IO;
using LorroZo.Core.Utils;

public sealed class OffsetIndexReader
{
    private Dictionary<long, long> _offsets;

    internal OffsetIndexReader(string dataFile)
    {
        ReadIndex(dataFile);
    }

    public Dictionary<long, long> GetOffsets()
    {
        if (_offsets == null)
        {
            _offsets = new Dictionary<long, long>();
        }

        return _offsets;
    }

    private void ReadIndex(string dataFile)
    {
        string indexFile = Path.Combine(Path.GetDirectoryName(dataFile),
            Path.GetFileNameWithoutExtension(dataFile) + StringTable.Lookup(303944206));
        using (var reader = new BinaryReader(new FileStream(indexFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            var starts = new List<int>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                reader.ReadInt32();
                starts.Add(TypeExtensions.swap_bytes(reader.ReadInt32()));
            }

            int length = 0;
            // Each length is the gap to the next start. For example, starts 0, 40 and 100 give
            // lengths 40 and 60.
            for (int i = 0; i < starts.Count - 1; i++)
            {
                length = starts[i + 1] - starts[i];
                GetOffsets()[starts[i]] = length;
            }

            // The last record runs to the end of the data file. An empty index leaves starts
            // empty, so this indexing throws.
            GetOffsets()[starts[starts.Count - 1]] = (int)(new FileInfo(dataFile).Length - starts[starts.Count - 1]);
        }
    }
}

/*
 * Packs tile rows read from sonar channel files into chunks of 512 byte arrays, and records for
 * each data set where its rows start. PopulateAtlas flattens the existing chunks, loads in
 * parallel only the channels that are not yet recorded, appends their rows and start offsets under
 * one lock, and then re-chunks the rows. GetTextureBounds turns a segment's sample into a chunk
 * index, a position in that chunk and normalized texture coordinates, and depends on PopulateAtlas
 * having recorded the data set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorroZo.Core;

public sealed class SonarTileAtlas : ProjectedLayout
{
    /// <summary>
    /// Maps each loaded data set to its TileRange, which holds width, length and the index of its
    /// first row in the flattened row list.
    /// </summary>
    private Dictionary<SounderDataSet, TileRange> _textureCoordinates;
    private List<List<byte[]>> _stripRangesByChannel;
    public SonarTileAtlas() { }

    private Dictionary<SounderDataSet, TileRange> getTextureCoordinatesForPulse()
    {
        return _textureCoordinates ?? (_textureCoordinates = new Dictionary<SounderDataSet, TileRange>());
    }
    
    public void PopulateAtlas(IEnumerable<SonarTrackModel> strips)
    {
        var readByteStructuresResult = new List<byte[]>();
        // Existing chunks are flattened back into one list and cleared, so the new rows are
        // appended after them and the start indexes stored earlier still point at the same rows.
        if (GetTileChunks() != null)
        {
            foreach (List<byte[]> chunk in GetTileChunks())
            {
                readByteStructuresResult.AddRange(chunk);
            }
            GetTileChunks().Clear();
        }

        var channelsToLoad = new List<Tuple<SonarFile, eSonarChannel>>();
        foreach (SonarTrackModel s in strips.ToList())
        {
            foreach (eSonarChannel channel in s.Channels)
            {
                SonarFile sonarFile = s.GetDataSet();
                SounderDataSet dataSet = sonarFile?.GetChannels()?[channel];
                // Data sets that already have coordinates are skipped, so repeated calls load only
                // new channels.
                if (dataSet != null && !getTextureCoordinatesForPulse().ContainsKey(dataSet))
                {
                    channelsToLoad.Add(new Tuple<SonarFile, eSonarChannel>(sonarFile, channel));
                }
            }
        }

        var lockObject = new object();
        // Reads run concurrently and finish in any order. The start offset and the rows are
        // written inside the same lock, so each offset matches its rows even though offsets can
        // differ from run to run.
        Parallel.ForEach(channelsToLoad, item =>
        {
            int width;
            int length;
            int height;
            List<byte[]> read = new SonarFileReader2(item.Item1.FullFilename, false).ReadChannelTiles(item.Item2, out width, out length, out height);
            // When a read returns null, the channel gets no entry, and a later call tries it
            // again.
            if (read == null) return;
            lock (lockObject)
            {
                // The current row count is taken before AddRange, so it is the index of this
                // channel's first row.
                getTextureCoordinatesForPulse()[item.Item1.GetChannels()[item.Item2]] = new TileRange(width, length, readByteStructuresResult.Count);
                readByteStructuresResult.AddRange(read);
            }
        });

        if (GetTileChunks() == null) SetTileChunks(new List<List<byte[]>>());

        // Rows are re-chunked by 512: 1200 rows give chunks of 512, 512 and 176.
        for (int i = 0; i < readByteStructuresResult.Count; i += 512)
        {
            GetTileChunks().Add(readByteStructuresResult.GetRange(i, Math.Min(512, readByteStructuresResult.Count - i)));
        }
    }

    public List<List<byte[]>> GetTileChunks()
    {
        return _stripRangesByChannel;
    }

    private void SetTileChunks(List<List<byte[]>> chunks)
    {
        _stripRangesByChannel = chunks;
    }

    private float getTextureCoordinate(SonarSample sample, int time, int width)
    {
        // The result is the sample's RangeStart over width, plus the time's range position over
        // RecordCount scaled by RecordCount over width.
        return (float)sample.RangeStart / width + sample.GetRangePosition(time) / sample.RecordCount * ((float)sample.RecordCount / width);
    }
    
    public override void GetTextureBounds(SonarTrackModel s, ShipTrackSegment p, out float startTypeTextureCoord, out float endTypeTextureCoord, out float offsetEndTextureCoord, out float offsetTextureCoord, out int byteIndexInProxyImage, out int proxyImageIndex)
    {
        SounderDataSet dataSet = s.GetDataSet()?.GetChannels()?[p.GetOwner().Channel];
        if (dataSet != null && getTextureCoordinatesForPulse().ContainsKey(dataSet))
        {
            TileRange result = getTextureCoordinatesForPulse()[dataSet];
            // The flat row index is split into a chunk and a position: an index of 1030 gives
            // proxyImageIndex 2 and byteIndexInProxyImage 6.
            int index = result.GetZoomLevel() + p.GetOwner().RowIndex;
            proxyImageIndex = index / 512;
            byteIndexInProxyImage = index % 512;
            // The start and end offsets are column positions divided by the GetColumn value of the
            // TileRange.
            offsetTextureCoord = (float)p.GetOwner().ColumnOffset / result.GetColumn();
            offsetEndTextureCoord = (float)(p.GetOwner().ColumnOffset + result.GetRow()) / result.GetColumn();
            startTypeTextureCoord = getTextureCoordinate(p.GetOwner(), p.StartTime, result.GetColumn());
            endTypeTextureCoord = getTextureCoordinate(p.GetOwner(), p.EndTime, result.GetColumn());
            return;
        }
        // This is reached when the track has no data set for the sample's channel, or when
        // PopulateAtlas has not recorded that data set.
        throw new Exception("sonarsource is no SonarStrip");
    }
}

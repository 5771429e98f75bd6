using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels.Mosaic;

/// <summary>
/// The sonar tiles a mosaic is drawn from: the tracks of its segments are loaded into a tile atlas,
/// each track once, and the atlas places the segments in the tiles.
/// </summary>
public sealed class MosaicTileBuilder : ProjectedLayout
{
    private readonly SonarTileAtlas atlas = new SonarTileAtlas();
    private readonly HashSet<SonarTrackModel> loaded = new HashSet<SonarTrackModel>();

    /// <summary>
    /// Loads the tracks of the segments that reach into the extent; a segment with nothing visible
    /// has no extent and is skipped.
    /// </summary>
    public void Load(SidescanMosaicViewModel mosaic, GeographicExtent extent)
    {
        var tracks = mosaic.SegmentViewModels.Where(s => s.Extent != null && s.Extent.Overlaps(extent))
            .Select(s => mosaic.TrackDetails[s.SidescanSegment.Track]);
        LoadTracks(tracks);
    }

    /// <summary>
    /// The tiles in chunks of 512, one chunk a texture; empty while nothing is loaded.
    /// </summary>
    public List<List<byte[]>> BuildByteChunks()
    {
        return atlas.GetTileChunks() ?? new List<List<byte[]>>();
    }

    /// <summary>
    /// A segment placed before its track was loaded (the mosaic adds its segments before it loads
    /// the extent) loads the track first.
    /// </summary>
    public override void GetTextureBounds(SonarTrackModel s, ShipTrackSegment p, out float startTypeTextureCoord, out float endTypeTextureCoord, out float offsetEndTextureCoord, out float offsetTextureCoord, out int byteIndexInProxyImage, out int proxyImageIndex)
    {
        LoadTracks(new[] { s });
        atlas.GetTextureBounds(s, p, out startTypeTextureCoord, out endTypeTextureCoord, out offsetEndTextureCoord, out offsetTextureCoord, out byteIndexInProxyImage, out proxyImageIndex);
    }

    private void LoadTracks(IEnumerable<SonarTrackModel> tracks)
    {
        // The atlas repacks all its tiles on every load, so only tracks not loaded yet are given.
        var fresh = tracks.Where(loaded.Add).ToList();
        if (fresh.Count > 0)
            atlas.PopulateAtlas(fresh);
    }
}

/// <summary>
/// Places a sonar track's segments in the textures the mosaic is drawn from: for a segment, the
/// texture coordinates of its corners and the texture and strip it lies in.
/// </summary>
public abstract class ProjectedLayout
{
    public abstract void GetTextureBounds(SonarTrackModel s, ShipTrackSegment p, out float startTypeTextureCoord, out float endTypeTextureCoord, out float offsetEndTextureCoord, out float offsetTextureCoord, out int byteIndexInProxyImage, out int proxyImageIndex);
}

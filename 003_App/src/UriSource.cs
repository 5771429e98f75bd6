/*
 * Image holder whose source is the given WMS URL, parsed into a Uri.
 */
using System;

public sealed class UriSource : ImageHolderBase
{
    public UriSource(string wms_url, int max_zoom, int min_zoom, int tile_size) : base(max_zoom, min_zoom, tile_size)
    {
        SetSourceUri(new Uri(wms_url));
    }
}

/// <summary>
/// Holds a tile's column, row and zoom level, none of which change after construction. Scale is
/// always 1, because nothing assigns it.
/// </summary>
public sealed class TileRange
{
	private readonly int column;

	private readonly int row;

	private readonly int zoomLevel;

	private readonly int scale = 1;

	public int GetColumn()
	{
		return column;
	}

	public int GetRow()
	{
		return row;
	}

	public int GetScale()
	{
		return scale;
	}

	public int GetZoomLevel()
	{
		return zoomLevel;
	}

	public TileRange(int column, int row, int zoomLevel)
	{
		this.column = column;
		this.row = row;
		this.zoomLevel = zoomLevel;
	}
}

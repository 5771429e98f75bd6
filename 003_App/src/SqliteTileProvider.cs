/*
 * Finds which map tiles exist in an SQLite tile database for a geographic extent. It estimates a
 * zoom level from the pixel width per degree of longitude. It then tries zooms from that level
 * down to 1 and returns the tiles of the first zoom whose query finds rows. A missing database or
 * extent gives an empty list. Any exception is swallowed and returns the tiles collected so far.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Windows;
using LorroZo.Core.Geo.Geometry;

#endregion

public sealed class SqliteTileProvider : TileAssetProvider
{
	private readonly ImageExtentReader _extentReader;

	public SqliteTileProvider(IItemCollection items, ImageExtentReader extentReader)
		: base(items)
	{
		_extentReader = extentReader;
	}

	public override List<ImageHolderBase> GetImages(GeographicExtent extent, Size size)
	{
		if (_extentReader.GetDatabase() == null || extent == null)
		{
			return new List<ImageHolderBase>();
		}
		// For example, 800 px across 10 degrees gives 800 / 10 * 400 / 256 = 125. Its base-2 log
		// is about 6.97, and adding 0.5 then truncating gives zoom 7, which is then clamped to
		// 1..22.
		int zoomEstimate = (int)(0.5 + Math.Log(size.Width / (extent.MaxLongitude - extent.MinLongitude) * 400.0 / 256.0, 2.0));
		int startZoom = Math.Max(1, Math.Min(zoomEstimate, 22));
		List<ImageHolderBase> tiles = new List<ImageHolderBase>();
		try
		{
			using (SQLiteConnection connection = new SQLiteConnection(_extentReader.GetDatabase().dbConnection, true))
			{
				connection.Open();
				// Falling back to smaller zooms lets coarser tiles cover the extent when the
				// estimated zoom has none.
				for (int zoom = startZoom; zoom >= 1; zoom--)
				{
					// The top-left corner gives the smallest column and row, and the bottom-right
					// gives the largest. The rows are converted with TmsRow before going into the
					// query, with maxRow's value passed first.
					MapTile4.ToTileIndex(extent.MinLongitude, extent.MaxLatitude, zoom, out int minColumn, out int minRow);
					MapTile4.ToTileIndex(extent.MaxLongitude, extent.MinLatitude, zoom, out int maxColumn, out int maxRow);
					string query = string.Format(StringTable.Lookup(303952228),
						minColumn.ToString(CultureInfo.InvariantCulture),
						maxColumn.ToString(CultureInfo.InvariantCulture),
						ImageExtentReader.TmsRow(zoom, maxRow).ToString(CultureInfo.InvariantCulture),
						ImageExtentReader.TmsRow(zoom, minRow).ToString(CultureInfo.InvariantCulture),
						zoom.ToString(CultureInfo.InvariantCulture));
					SQLiteDataReader reader = new SQLiteCommand(query, connection).ExecuteReader();
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							// The column is read from field 2 and the row from field 1, and the
							// row is converted back with TmsRowIndex.
							tiles.Add(new MapTile3(TileProvider.MapBox, zoom, reader.GetInt32(2), ImageExtentReader.TmsRowIndex(zoom, reader.GetInt32(1))));
						}
						return tiles;
					}
				}
			}
		}
		catch (Exception)
		{
		}
		return tiles;
	}
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

public sealed class TileLoader : IItemCollection
{
    private int activeWorkers;
	
	private readonly ConcurrentQueue<ImageHolderBase> pendingTiles = new ConcurrentQueue<ImageHolderBase>();
	private readonly FrameworkElement element;
	private readonly ImageExtentReader imageReader;
	internal TileLoader(FrameworkElement element_f, ImageExtentReader reader_f)
	{
		element = element_f;
		imageReader = reader_f;
	}

	/// <summary>
	/// Removal loads each tile synchronously on the calling thread.
	/// </summary>
	public void RemoveItems(IEnumerable<ImageHolderBase> tiles)
	{
        foreach (ImageHolderBase current in tiles)
        {
            this.LoadTile(current);
        }
	}

	public void AddItems(IEnumerable<ImageHolderBase> tiles)
	{
		// Only tiles without an image are copied, then queued off the calling thread.
		ThreadPool.QueueUserWorkItem(EnqueueTiles, new List<ImageHolderBase>(tiles.Where(a => a.ImageSource == null)));
	}

	public void Clear()
	{
	}

	private void EnqueueTiles(object state)
	{
		foreach (ImageHolderBase current in (List<ImageHolderBase>)state)
		{
			this.pendingTiles.Enqueue(current);
		}
		// At most one worker drains the queue. Reading the count and incrementing it are separate
		// steps, so two concurrent calls can both start a worker.
		while (this.activeWorkers < Math.Min(this.pendingTiles.Count, 1))
		{
			Interlocked.Increment(ref this.activeWorkers);
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.ProcessQueue));
		}
	}

	private void ProcessQueue(object state)
	{
		ImageHolderBase current;
		while (this.pendingTiles.TryDequeue(out current))
		{
			this.LoadTileAsync(current);
		}
		Interlocked.Decrement(ref this.activeWorkers);
	}

	private bool LoadTile(ImageHolderBase tile)
	{
		bool result;
		try
		{
			// The second argument asks the SQLite connection to parse the connection string as
			// given.
			using (SQLiteConnection sqLiteConnection = new SQLiteConnection(this.imageReader.GetDatabase().dbConnection, true))
			{
                sqLiteConnection.Open();
				SQLiteCommand sqLiteCommand = new SQLiteCommand("SELECT data FROM tiles WHERE x=@x AND y=@y AND zoom_level=@zoom_level;", sqLiteConnection);
				sqLiteCommand.Parameters.AddWithValue("@x", tile.TileX);
				sqLiteCommand.Parameters.AddWithValue("@y", tile.TileY);
				sqLiteCommand.Parameters.AddWithValue("@zoom_level", ImageExtentReader.ConvertZoomLevel(tile.TileX, tile.ZoomLevel));
				SQLiteDataReader sqLiteDataReader = sqLiteCommand.ExecuteReader();
				while (sqLiteDataReader.Read())
				{
					BitmapImage bitmapImage = new BitmapImage();
					bitmapImage.BeginInit();
					bitmapImage.StreamSource = new System.IO.MemoryStream((byte[])sqLiteDataReader["data"]);
					bitmapImage.EndInit();
					bitmapImage.Freeze();
					// Every matching row replaces the image, so the last row wins.
					tile.SetImageSource(bitmapImage);
				}
				result = true;
			}
		}
		catch (Exception value)
		{
			// A load failure shows a message box and returns false instead of throwing.
			MessageBox.Show(value.Message);
			result = false;
		}
		return result;
	}

	private bool LoadTileAsync(ImageHolderBase tile)
	{
		bool result;
		try
		{
			using (SQLiteConnection sqLiteConnection = new SQLiteConnection(this.imageReader.GetDatabase().dbConnection, true))
			{
                sqLiteConnection.Open();
				SQLiteCommand sqLiteCommand = new SQLiteCommand("SELECT data FROM tiles WHERE x=@x AND y=@y AND zoom_level=@zoom_level;", sqLiteConnection);
				sqLiteCommand.Parameters.AddWithValue("@x", tile.TileX);
				sqLiteCommand.Parameters.AddWithValue("@y", tile.TileY);
				sqLiteCommand.Parameters.AddWithValue("@zoom_level", ImageExtentReader.ConvertZoomLevel(tile.TileX, tile.ZoomLevel));
				SQLiteDataReader sqLiteDataReader = sqLiteCommand.ExecuteReader();
				while (sqLiteDataReader.Read())
				{
					BitmapImage bitmapImage2 = new BitmapImage();
					bitmapImage2.BeginInit();
					bitmapImage2.StreamSource = new System.IO.MemoryStream((byte[])sqLiteDataReader["data"]);
					bitmapImage2.EndInit();
					bitmapImage2.Freeze();
					// The image is frozen so it can cross threads; SetImageSource runs on the
					// element's dispatcher at Background priority.
					this.element.Dispatcher.BeginInvoke(new System.Action<ImageHolderBase>(delegate(ImageHolderBase y)
					{
						y.SetImageSource(bitmapImage2);
					}), System.Windows.Threading.DispatcherPriority.Background, new object[]
					{
						tile
					});
				}
				result = true;
			}
		}
		catch (Exception value)
		{
			MessageBox.Show(value.Message);
			result = false;
		}
		return result;
	}
}

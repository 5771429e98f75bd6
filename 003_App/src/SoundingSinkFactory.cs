using LorroZo.FileHandling;

public static class SoundingSinkFactory
{
	public static ITrackPointBuffer Create(csv_import_options options)
	{
		switch (options.GetProjectionMode())
		{
		case ProjectionMode.Points:
			return new ItemCollection();
		case ProjectionMode.Grid:
			return new PointGridCollector(options.GetPreviewRowCount());
		default:
			throw new System.Exception(StringTable.Lookup(303955139));
		}
	}
}

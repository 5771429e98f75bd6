/*
 * Chooses a track-point buffer from the import's projection mode, and throws for any mode not
 * handled below.
 */
using LorroZo.FileHandling;

public static class SoundingSinkFactory
{
	public static ITrackPointBuffer Create(csv_import_options options)
	{
		switch (options.GetProjectionMode())
		{
		case ProjectionMode.DecimalDegree:
			return new ItemCollection();
		case ProjectionMode.DegreeMinutesSeconds:
			// Sized by the preview row count from the options.
			return new PointGridCollector(options.GetPreviewRowCount());
		default:
			throw new System.Exception(StringTable.Lookup(303955139));
		}
	}
}

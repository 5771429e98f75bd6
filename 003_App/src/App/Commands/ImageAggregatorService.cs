namespace App.Commands
{
    /// <summary>
    /// The background images a user map shows under its paths: the workspace's images, as the one
    /// collection the map's image layer follows.
    /// </summary>
    public sealed class ImageAggregatorService
    {
        public ImageAggregatorService(NotifyingCollection<NamedRecord> images)
        {
            Assets = images;
        }

        public NotifyingCollection<NamedRecord> Assets { get; }
    }
}

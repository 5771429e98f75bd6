using System.Windows.Media;

/// <summary>
/// Supplies a small preview image of a map item, for tree tooltips.
/// </summary>
public abstract class ThumbnailProvider
{
    public abstract ImageSource ImageSource { get; }
}

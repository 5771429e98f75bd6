/*
 * Background image placed on a layer at a position, with change notices for the image, layer and
 * position and null-safe pass-through of the image's picture and extent.
 */
using LorroZo.Models;

public sealed class PlacedBackgroundImage : NamedRecord
{
    private BackgroundImage background_image;
    private int position;
    private LayerKind layer;


    public PlacedBackgroundImage(long id, long image_id, BackgroundImage background_image,
                                 LayerKind layer, int position)
    {
        Id = id;
        ImageId = image_id;
        BackgroundImage = background_image;
        Layer = layer;
        Position = position;

    }

    /// <summary>
    /// Sets Id to -1 and copies ImageId from the image, so background_image must not be null here,
    /// unlike the other constructor, which takes both ids as given.
    /// </summary>
    public PlacedBackgroundImage(BackgroundImage background_image,
                                 LayerKind layer, int position)
    {
        Id = -1;
        ImageId = background_image.Id;
        BackgroundImage = background_image;
        Layer = layer;
        Position = position;
    }

    public long ImageId { get; private set; }
    /// <summary>
    /// Replacing the image leaves ImageId as it was, and only this property's change is announced,
    /// not Image or Extent.
    /// </summary>
    public BackgroundImage BackgroundImage
    {
        get => background_image;
        set
        {
            background_image = value;
            OnPropertyChanged(nameof(BackgroundImage));
        }
    }
    public System.Windows.Media.ImageSource Image
    {
        get
        {
            if (BackgroundImage != null)
                return BackgroundImage.Image;
            return null;
    }
    }

    public LorroZo.Core.Geo.Geometry.GeographicExtent Extent
    {
        get
        {
            if (BackgroundImage != null)
                return BackgroundImage.Extent;
            return null;
        }
    }

    public int Position
    {
        get => position;
        set
        {
            position = value;
            OnPropertyChanged(nameof(Position));
        }
    }

    public LayerKind Layer
    {
        get => layer;
        set
        {
            layer = value;
            OnPropertyChanged(nameof(Layer));
        }
    }

}

/*
 * Returns a thumbnail for a named record by exact runtime type: a project with a found
 * ProjectViewModel or an untiled background image gets the ImageSource of a freshly built layer,
 * everything else null.
 */
using System.Windows.Media;
using LorroZo.Models;
using LorroZo.ViewModels;
using Views;

public static class VisualAssetImageFactory
{
    public static ImageSource GetVisualImageSource(NamedRecord value)
    {
        // GetType equality matches exact types only, so subclasses fall through to null; a null
        // value throws here.
        if (value.GetType() == typeof(GPSDepthTrack))
        {
            return null;
        }
        if (value.GetType() == typeof(Project))
        {
            if (Views.MainViewModel.FindViewModel(value as Project, false) is ProjectViewModel projectViewModel)
            {
                var r = new ProjectOverlayLayer(projectViewModel);
                return r.ImageSource;
            }
        }

        if (value.GetType() == typeof(BackgroundImage))
        {
            if (!(value as BackgroundImage).Tiled)
            {
                var r = new BackgroundImageThumbnail(value as BackgroundImage);
                return r.ImageSource;
            }
        }

        return null;
    }
}

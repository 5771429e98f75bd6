using Views;

namespace LorroZo.UserControls
{
    /// <summary>
    /// Represents one background image rendered on the map
    /// </summary>
    public class VisualAssetBackgroundImage : SelectableItem
    {
        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="backgroundImage"></param>
        public VisualAssetBackgroundImage(BackgroundImageViewModel backgroundImage)
        {
            BackgroundImage = backgroundImage;

            CanMouseOver = true;
            CanSelect = true;
            CanDrag = true;
        }

        /// <summary>
        /// Get the assigned background image
        /// </summary>
        public BackgroundImageViewModel BackgroundImage { get; }
    }
}

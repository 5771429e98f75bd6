/*
 * Holds the settings for exporting a map image and copies itself through Clone. The defaults are
 * 0.5 pixels per metre, a transparent background and a white background colour.
 */
using System;
using System.Windows.Media;

namespace LorroZo.FileHandling
{
    [Serializable]
    public class ImageExportOptions : ICloneable
    {
        public float PixelsPerMetre { get; set; } = 0.5f;

        public bool TransparentBackground { get; set; } = true;

        public Color BackgroundColor { get; set; } = Colors.White;

        public ImageExportOptions()
        {
        }

        public bool TileImage { get; set; }

        public bool IncludeFrameAndScale { get; set; }

        public bool IncludeGridLines { get; set; }

        public bool IncludeWaypoints { get; set; }

        #region Clone

        /// <summary>
        /// Copies each of the seven properties into a new instance. Color is a struct, so the copy
        /// shares nothing with this object. A property added later must be listed here, or clones
        /// reset it to its default.
        /// </summary>
        public ImageExportOptions Clone()
        {
            return new ImageExportOptions
            {
                PixelsPerMetre = this.PixelsPerMetre,
                TileImage = this.TileImage,
                IncludeFrameAndScale = this.IncludeFrameAndScale,
                IncludeGridLines = this.IncludeGridLines,
                TransparentBackground = this.TransparentBackground,
                BackgroundColor = this.BackgroundColor,
                IncludeWaypoints = this.IncludeWaypoints
            };
        }

        /// <summary>
        /// The untyped ICloneable form forwards to the typed Clone, so both return the same kind of
        /// copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion Clone
    }
}

/*
 * A depth colour palette whose stops come from a colour list, a list of coloured items, or twelve
 * colours generated between two end colours. Each time the stops are replaced, the cached
 * interpolated data is dropped so it is rebuilt from the new stops on next use. A depth becomes
 * either a brush or a vector colour through the same BitmapColorIndexForDepth index, so both
 * outputs agree for any given depth.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LorroZo.Annotations;

namespace LorroZo.ViewModels
{
    public class RGBDepthPalette : ColorPalette
    {
        public RGBDepthPalette(string identifier) : base(identifier)
        {
        }

        public RGBDepthPalette(Color startColor, Color endColor, string identifier) : base(identifier)
        {
            // Twelve colours generated between the two end colours become the palette's stops.
            var vals = GenInterpolated(startColor, endColor, 12).ToList();
            set_colors(vals);
        }

        public RGBDepthPalette(IEnumerable<Color> colors, string identifier) : base(identifier)
        {
            set_colors(colors);
        }

        public RGBDepthPalette(IEnumerable<IColouredItem> colors, string identifier) : base(identifier)
        {
            set_colors(colors);
        }

        public override string PaletteTypeString => nameof(eMapColourPaletteType.KikuanaRGB);

        /// <summary>
        /// Rebuilds the palette from the current stops and identifier, then copies the depth range
        /// settings. Each out-of-range colour goes through its own Clone, and a null one stays
        /// null.
        /// </summary>
        public override object Clone()
        {
            return new RGBDepthPalette(Palette, UniqueIdentifier)
            {
                Units = Units,
                FriendlyName = FriendlyName,
                IsFixedDepth = IsFixedDepth,
                FixedMinDepth = FixedMinDepth,
                FixedMaxDepth = FixedMaxDepth,
                OutOfRangeMinColour = OutOfRangeMinColour?.Clone() as ColourStop2,
                OutOfRangeMaxColour = OutOfRangeMaxColour?.Clone() as ColourStop2
            };
        }

        public void set_colors(IEnumerable<Color> colors)
        {
            Palette.Clear();
            foreach (var color in colors)
                Palette.Add(new ColourStop2(color));

            // All three caches are cleared, so bitmap, palette and brushes are all rebuilt from
            // the new stops.
            _interpolatedBitmap = null;
            _interpolatedPalette = null;
            _interpolatedBrushes = null;
            OnPropertyChanged(nameof(BitmapPalette));
        }

        /// <summary>
        /// Sealed, so no derived override can run when the constructor above calls this method.
        /// </summary>
        public sealed override void set_colors(IEnumerable<IColouredItem> colors)
        {
            base.set_colors(colors);
            _interpolatedPalette = null;
            _interpolatedBrushes = null;
        }

        /// <summary>
        /// The index is cast to int, which truncates any fraction toward zero, and then selects the
        /// matching entry of InterpolatedBrushes.
        /// </summary>
        public override Brush BrushForDepth(double depth, double maxDepth, double minDepth)
        {
            return InterpolatedBrushes[(int)BitmapColorIndexForDepth(depth, maxDepth, minDepth)];
        }

        public override IColourSource VectorColourForDepth(double depth, double maxDepth, double minDepth)
        {
            return new BitmapVectorColour(BitmapPalette[(int)BitmapColorIndexForDepth(depth, maxDepth, minDepth)]);
        }
    }
}

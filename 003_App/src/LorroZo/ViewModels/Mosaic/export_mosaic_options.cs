/*
 * Holds the settings for a mosaic export: the output format, pixel densities for super-overlay and
 * image output, whether MBTiles output joins the workspace, image display flags and a raster
 * resolution range. The constructor supplies defaults, and Clone gives an independent copy with
 * the same values, both typed and through ICloneable.
 */
using System;

namespace LorroZo.ViewModels.Mosaic
{
    [Serializable]
    public class export_mosaic_options : ICloneable
    {
        /// <summary>
        /// Property initializers run before this body, so the resolution bounds already hold 0.0625
        /// and 32 here.
        /// </summary>
        public export_mosaic_options()
        {
            export_format              = eMosaicExportFormat.MBTiles;
            superoverlay_pixels_per_metre = 10;
            mbtiles_add_to_workspace   = true;
            image_pixels_per_metre     = 5;
            split_image                = false;
            show_grid_lines            = false;
            show_info_panel            = false;
            fade_edges                 = true;
        }

        public eMosaicExportFormat export_format              { get; set; }
        public double              superoverlay_pixels_per_metre { get; set; }
        public bool                mbtiles_add_to_workspace   { get; set; }
        public double              image_pixels_per_metre     { get; set; }
        public bool                split_image                { get; set; }
        public bool                show_grid_lines            { get; set; }
        public bool                show_info_panel            { get; set; }
        public bool                fade_edges                 { get; set; }
        /// <summary>
        /// The default range spans 1/16 up to 32, which is nine doublings.
        /// </summary>
        public decimal              MinRasterResolution       { get;  set; } = 0.0625m;
        public decimal              MaxRasterResolution       { get;  set; } = 32m;

        /// <summary>
        /// All ten properties are value types, so the copy shares no state with the original. A new
        /// property must be added here too, or clones get its default instead.
        /// </summary>
        public export_mosaic_options Clone()
        {
            return new export_mosaic_options()
            {
                export_format              = export_format,
                superoverlay_pixels_per_metre = superoverlay_pixels_per_metre,
                mbtiles_add_to_workspace   = mbtiles_add_to_workspace,
                image_pixels_per_metre     = image_pixels_per_metre,
                split_image                = split_image,
                show_grid_lines            = show_grid_lines,
                show_info_panel            = show_info_panel,
                fade_edges                 = fade_edges,
                MinRasterResolution        = MinRasterResolution,
                MaxRasterResolution        = MaxRasterResolution,
            };
        }

        /// <summary>
        /// Explicit implementation, so ICloneable callers receive the same full copy as an object.
        /// </summary>
        object ICloneable.Clone() => Clone();
    }
}

// Stands in for WriteableBitmapEx's drawing extensions (the library is served by no package
// registry here): an opened context, and filled rectangles and ellipses clipped to the bitmap.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public static BitmapContext GetBitmapContext(this WriteableBitmap bitmap)
        {
            return BitmapContext.For(bitmap);
        }

        /// <summary>
        /// Fills the pixels from (x1, y1) up to, not including, (x2, y2).
        /// </summary>
        public static void FillRectangle(this WriteableBitmap bitmap, int x1, int y1, int x2, int y2, Color color)
        {
            using (BitmapContext context = bitmap.GetBitmapContext())
            {
                int pixel = Premultiplied(color);
                for (int y = Math.Max(0, y1); y < Math.Min(context.Height, y2); y++)
                    for (int x = Math.Max(0, x1); x < Math.Min(context.Width, x2); x++)
                        context.Pixels[y * context.Width + x] = pixel;
            }
        }

        /// <summary>
        /// Fills the ellipse of radii xr and yr about (xc, yc).
        /// </summary>
        public static void FillEllipseCentered(this WriteableBitmap bitmap, int xc, int yc, int xr, int yr, Color color)
        {
            using (BitmapContext context = bitmap.GetBitmapContext())
            {
                int pixel = Premultiplied(color);
                for (int y = Math.Max(0, yc - yr); y <= Math.Min(context.Height - 1, yc + yr); y++)
                    for (int x = Math.Max(0, xc - xr); x <= Math.Min(context.Width - 1, xc + xr); x++)
                    {
                        double dx = (x - xc) / (double)Math.Max(xr, 1), dy = (y - yc) / (double)Math.Max(yr, 1);
                        if (dx * dx + dy * dy <= 1)
                            context.Pixels[y * context.Width + x] = pixel;
                    }
            }
        }

        private static int Premultiplied(Color color)
        {
            int a = color.A;
            return (a << 24) | ((color.R * a / 255) << 16) | ((color.G * a / 255) << 8) | (color.B * a / 255);
        }
    }
}

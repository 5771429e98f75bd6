// Stands in for WriteableBitmapEx's BitmapContext (the library is served by no package registry
// here): the pixels of a WriteableBitmap opened for drawing, written back when the last context on
// the bitmap is disposed.
using System.Collections.Generic;

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapContext : IDisposable
    {
        private static readonly Dictionary<WriteableBitmap, BitmapContext> Open = new Dictionary<WriteableBitmap, BitmapContext>();
        private readonly WriteableBitmap _bitmap;
        private int _users;

        private BitmapContext(WriteableBitmap bitmap)
        {
            _bitmap = bitmap;
            Width = bitmap.PixelWidth;
            Height = bitmap.PixelHeight;
            Pixels = new int[Width * Height];
            bitmap.CopyPixels(Pixels, Width * 4, 0);
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Premultiplied BGRA, one int a pixel, row by row.
        /// </summary>
        public int[] Pixels { get; }

        /// <summary>
        /// The context already open on the bitmap, or a new one; each call is matched by a Dispose.
        /// </summary>
        internal static BitmapContext For(WriteableBitmap bitmap)
        {
            BitmapContext context;
            if (!Open.TryGetValue(bitmap, out context))
            {
                context = new BitmapContext(bitmap);
                Open.Add(bitmap, context);
            }
            context._users++;
            return context;
        }

        public void Clear()
        {
            Array.Clear(Pixels, 0, Pixels.Length);
        }

        public void Dispose()
        {
            if (--_users > 0)
                return;
            Open.Remove(_bitmap);
            _bitmap.WritePixels(new Int32Rect(0, 0, Width, Height), Pixels, Width * 4, 0);
        }
    }
}

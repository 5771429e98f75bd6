/*
 * Supplies a photo asset's bitmap, either one passed in or one loaded on demand from the current
 * workspace's Images folder as Layer_{Id}.jpg. A full-size Image and a small ImagePreview read the
 * same file, and each get of either builds a new BitmapImage.
 */
using System;
using System.Windows.Media.Imaging;

namespace Views
{
    public sealed class PhotoItem : AssetBase
    {
        private BitmapImage _image;

        public PhotoItem(BitmapImage image = null)
        {
            _image = image;
        }

        public override object Clone()
        {
            // Reading Image here means a clone of an unloaded item carries a bitmap loaded from
            // disk.
            return new PhotoItem { Id = Id, Time = Time, _image = Image };
        }

        public BitmapImage ImagePreview
        {
            get
            {
                // Load failures are ignored here and the preview is null, while Image reports
                // them.
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // Decodes at 125 pixels high; the width scales to keep the aspect ratio.
                    image.DecodePixelHeight = 125;
                    var s = string.Format(@"{0}\Images\Layer_{1}.jpg", WorkspaceManager.Instance.CurrentWorkspaceDirectory, Id);
                    image.UriSource = new Uri(s);
                    image.EndInit();
                    return image;
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        public BitmapImage Image
        {
            get
            {
                // A bitmap given to the constructor takes priority over the workspace file.
                if (_image != null)
                    return _image;
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    var s = string.Format(@"{0}\Images\Layer_{1}.jpg", WorkspaceManager.Instance.CurrentWorkspaceDirectory, Id);
                    image.UriSource = new Uri(s);
                    image.EndInit();

                    return image;
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportException(e);
                }
                return null;
            }
        }
    }
}

/*
 * Holds an image asset that either wraps a BitmapImage given in memory or loads it on demand from
 * the current workspace's images folder as the file named by Id with a .jpg extension.
 */
using System;
using System.Windows.Media.Imaging;

namespace App.Commands
{
    /// <summary>
    /// An image stored in the current workspace.
    /// </summary>
    public sealed class ImageRecord : AssetBase
    {
        private BitmapImage _image;

        public ImageRecord(BitmapImage image = null) 
        {
            _image = image;
        }

        public override object Clone()
        {
            // Reading Image here loads the file from disk when no bitmap was given, so the clone
            // stores that loaded bitmap in its own field.
            return new ImageRecord { Id = this.Id, _image = this.Image, Time = this.Time };
        }

        public BitmapImage ImagePreview
        {
            get
            {
                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    // Only the height is set, so WPF decodes the image 125 pixels high and scales
                    // the width to keep the aspect ratio.
                    bmp.DecodePixelHeight = 125;
                    var path = string.Format(@"{0}\images\{1}.jpg", WorkspaceManager.Instance.CurrentWorkspaceDirectory, Id);
                    bmp.UriSource = new Uri(path);
                    bmp.EndInit();
                    return bmp;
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
                if (_image != null)
                {
                    return _image;
                }
                try
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad reads the whole file during EndInit. The result is not stored in
                    // _image, so each read without an in-memory image loads the file again.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    var path = string.Format(@"{0}\images\{1}.jpg", WorkspaceManager.Instance.CurrentWorkspaceDirectory, Id);
                    bmp.UriSource = new Uri(path);
                    bmp.EndInit();
                    return bmp;
                }
                catch (Exception e)
                {
                    // Unlike ImagePreview, load failures here are reported before null is
                    // returned.
                    ExceptionReporter.ReportException(e);
                }


                return null;
            }
        }

    }
}

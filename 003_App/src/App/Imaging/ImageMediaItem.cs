/*
 * Holds an image media item whose bitmap is either passed in or read from a PNG named by its Id in
 * the current workspace's images folder. Image returns the held bitmap, or loads the full file;
 * ImagePreview always loads from disk at 125 pixels high. Clone copies Id, Time and Image, so
 * cloning may read the file.
 */
using System.Windows.Media.Imaging;
using System;

namespace App.Imaging
{
    public sealed class ImageMediaItem : MediaItemBase
    {
        #region Private Fields

        /// <summary>
        /// Stays null when the bitmap should come from the workspace file.
        /// </summary>
        private BitmapImage _image;

        #endregion
        #region Public Constructors

        public ImageMediaItem(BitmapImage image = null)
        {
            _image = image;
        }

        #endregion
        #region Public Methods

        public override object Clone()
        {
            return new ImageMediaItem()
            {
                Id = Id,
                Time = Time,
                _image = Image
            };
        }

        #endregion
        #region Public Properties

        public BitmapImage ImagePreview
        {
            get
            {
                try
                {
                    var imageLocal = new BitmapImage();
                    imageLocal.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not kept open and
                    // load errors surface inside the try.
                    imageLocal.CacheOption = BitmapCacheOption.OnLoad;
                    // Setting only the height keeps the aspect ratio, so a 1000x500 image decodes
                    // to 250x125.
                    imageLocal.DecodePixelHeight = 125;
                    string imageID = $@"{Workspace.Instance.CurrentWorkspaceDirectory}\images\{Id}.png";
                    imageLocal.UriSource = new Uri(imageID);
                    imageLocal.EndInit();
                    return imageLocal;
                }
                catch (Exception)
                {
                    // Preview failures return null without being reported.
                    return null;
                }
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
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    string imageID = $@"{Workspace.Instance.CurrentWorkspaceDirectory}\images\{Id}.png";
                    img.UriSource = new Uri(imageID);
                    img.EndInit();
                    // The result is not stored in _image, so each access rereads the file.
                    return img;
                }
                catch (Exception ex)
                {
                    ExceptionReporter.ReportException(ex);
                }

                return null;
            }
        }

        #endregion

    }


}

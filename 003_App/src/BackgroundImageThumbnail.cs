/*
 * Produces a thumbnail of a background image, scaled so its longer side is 200 pixels while its
 * aspect ratio is kept. Each read of ImageSource paints the image through an image brush into a
 * drawing visual, then rasterizes that visual into a new frozen bitmap; nothing is cached between
 * reads.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public sealed class BackgroundImageThumbnail : ThumbnailProvider
{
    private static SolidColorBrush s_areaBrush;
    private static Pen s_outlinePen;
    private LorroZo.Models.BackgroundImage m_backgroundImage;

    static BackgroundImageThumbnail()
    {
        s_areaBrush = new SolidColorBrush(Colors.White);
        s_areaBrush.Opacity = 0.85;
        s_areaBrush.Freeze();

        s_outlinePen = new Pen(Brushes.DarkGray, 0.5);
        s_outlinePen.Freeze();
    }

    public BackgroundImageThumbnail(LorroZo.Models.BackgroundImage backgroundImage)
    {
        m_backgroundImage = backgroundImage;
    }

    public override ImageSource ImageSource
    {
        get
        {
            // With no image loaded there is nothing to draw, so callers get a null thumbnail.
            if (m_backgroundImage.Image == null)
                return null;
            else
            {
                ImageBrush imgBrush = new ImageBrush(m_backgroundImage.Image);
                imgBrush.Freeze();

                {
                    // The longer side is fixed at 200: a 400 by 100 image gives aspect 4, so 200
                    // by 50; a 100 by 400 image gives aspect 0.25, so 50 by 200.
                    double aspect = m_backgroundImage.Image.Width / m_backgroundImage.Image.Height;

                    const double maxSize = 200;
                    double width = maxSize, height = maxSize;
                    if (aspect >= 1.0)
                        height = maxSize / aspect;
                    else
                        width = maxSize * aspect;

                    Rect rect = new Rect(0, 0, width, height);

                    RenderTargetBitmap bmp = null;
                    {
                        DrawingVisual visu = new DrawingVisual();
                        RenderOptions.SetBitmapScalingMode(visu, BitmapScalingMode.HighQuality);
                        using (DrawingContext dc = visu.RenderOpen())
                        {
                            dc.DrawRectangle(imgBrush, null, rect);
                            dc.Close();

                            // Casting to int truncates, so a height of 66.67 becomes a 66 pixel
                            // bitmap.
                            bmp = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
                            bmp.Render(visu);
                            bmp.Freeze();
                        }
                    }

                    return bmp;
                }
            }
        }
    }
}

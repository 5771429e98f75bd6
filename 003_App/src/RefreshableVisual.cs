using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// One sonar sample drawn as an image over the time and range it spans, for drawing without
/// DirectX: each record is a column, each of its bytes a pixel in the channel's palette. The image
/// is made on the first draw and made again on a refresh (palette or gain changed).
/// </summary>
public class RefreshableVisual : VisualAssetBase
{
    private readonly SonarSample sample;
    private readonly SonarChannelViewModel channel;
    private BitmapSource image;

    public RefreshableVisual(SonarTrackControl control, SonarSample sample, SonarChannelViewModel channel)
        : base(control)
    {
        this.sample = sample;
        this.channel = channel;
    }

    /// <summary>The span of a sample: its first and last time and its near and far range.</summary>
    protected struct Region
    {
        public int StartSample;
        public int EndSample;
        public double StartRange;
        public double EndRange;
    }

    protected Region GetRegion()
    {
        return new Region { StartSample = sample.StartTime, EndSample = sample.EndTime, StartRange = sample.MinRange, EndRange = sample.MaxRange };
    }

    protected virtual Rect GetScreenBounds(SonarTrackControl control)
    {
        Point start = control.FindScreenPoint(GetRegion().StartSample, GetRegion().StartRange).Value;
        Point end = control.FindScreenPoint(GetRegion().EndSample, GetRegion().EndRange).Value;
        return new Rect(start, end);
    }

    public void Refresh()
    {
        image = null;
        Render3();
    }

    public override void Render3()
    {
        using (var drawingContext = RenderOpen())
        {
            if (image == null)
                image = CreateImage();
            if (image != null)
                drawingContext.DrawImage(image, GetScreenBounds(Host));
        }
    }

    /// <summary>
    /// Echo values run from 0 to 255 across the palette; without a palette they are grey levels.
    /// </summary>
    private BitmapSource CreateImage()
    {
        int columns = sample.RawRecords.Count;
        int rows = sample.MinWidth;
        if (columns == 0 || rows == 0)
            return null;
        byte[] records = sample.One_Dimensional_Array(rows);
        var palette = channel.SelectedPalette;
        var pixels = new int[columns * rows];
        for (int x = 0; x < columns; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                byte echo = records[x * rows + y];
                Color colour = palette?.GetColour(echo, 255, 0, false) ?? Color.FromRgb(echo, echo, echo);
                pixels[y * columns + x] = (colour.A << 24) | (colour.R << 16) | (colour.G << 8) | colour.B;
            }
        }
        var bitmap = BitmapSource.Create(columns, rows, 96, 96, PixelFormats.Bgra32, null, pixels, columns * 4);
        bitmap.Freeze();
        return bitmap;
    }
}

using System;

public sealed partial class IconSet
{
    private string _name;
    private System.Windows.Media.Imaging.BitmapSource _imageBitmap, _nonAlphaBitmap, _spriteBitmap;
    private AnchorMode _enum;

    public IconSet(string name, System.Windows.Media.Imaging.BitmapSource map, System.Windows.Media.Imaging.BitmapSource nonAlphaMap, System.Windows.Media.Imaging.BitmapSource savedSprite, AnchorMode sonarEnum)
    {
        Name = name;
        SetNonAlphaBitmap(nonAlphaMap);
        SetImageBitmap(map);
        SetSpriteBitmap(savedSprite);

        // Frozen bitmaps are read-only and may be used from threads other than the one that
        // created them; this throws if any of the three bitmaps is null.
        GetHighlightIcon().Freeze();
        GetStandardIcon().Freeze();
        GetDisabledIcon().Freeze();

        SetEnum(sonarEnum);
    }

    public string Name
    {
        get { return _name; }
        private set { _name = value; }
    }

    public System.Windows.Media.Imaging.BitmapSource GetStandardIcon() { return _imageBitmap; }
    private void SetImageBitmap(System.Windows.Media.Imaging.BitmapSource value) { _imageBitmap = value; }

    public System.Windows.Media.Imaging.BitmapSource GetHighlightIcon() { return _nonAlphaBitmap; }
    private void SetNonAlphaBitmap(System.Windows.Media.Imaging.BitmapSource value) { _nonAlphaBitmap = value; }

    public System.Windows.Media.Imaging.BitmapSource GetDisabledIcon() { return _spriteBitmap; }
    private void SetSpriteBitmap(System.Windows.Media.Imaging.BitmapSource value) { _spriteBitmap = value; }

    public AnchorMode GetVariant() { return _enum; }
    private void SetEnum(AnchorMode value) { _enum = value; }
}

public sealed partial class IconSet
{
    /// <summary>
    /// Where a symbol stands against its point: the coloured pins stand above it, the
    /// monochrome symbols are centred on it (the label and hit box move with them).
    /// </summary>
    public enum AnchorMode
    {
        None,
        Origin,
        Color = None,
        Monochrome = Origin
    }
}

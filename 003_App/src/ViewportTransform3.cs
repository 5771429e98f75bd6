/*
 * Turns a viewport and a bounds rectangle into four float factors, starting at 1, 1, 0, 0 until
 * SetBounds runs.
 */
using System.Windows;

internal sealed class ViewportTransform3 : IBoundsProvider
{
    private Rect _viewport;
    private float _left;
    private float _top;
    private float _right;
    private float _bottom;

    public ViewportTransform3(Rect viewport, Rect bounds)
    {
        _viewport = viewport;
        SetLeft(1f);
        SetTop(1f);
        SetRight(0f);
        SetBottom(0f);
        SetBounds(bounds);
    }

    public ViewportTransform3()
    {
        SetLeft(1f);
        SetTop(1f);
        SetRight(0f);
        SetBottom(0f);
    }

    public float GetLeft()
    {
        return _left;
    }

    private void SetLeft(float value)
    {
        _left = value;
    }

    public float GetTop()
    {
        return _top;
    }

    private void SetTop(float value)
    {
        _top = value;
    }

    public float GetRight()
    {
        return _right;
    }

    private void SetRight(float value)
    {
        _right = value;
    }

    public float GetBottom()
    {
        return _bottom;
    }

    private void SetBottom(float value)
    {
        _bottom = value;
    }

    /// <summary>
    /// Needs non-zero sizes: the parameterless constructor leaves a zero viewport, giving infinite
    /// or NaN values. Example: viewport and bounds at 0,0 of sizes 100 and 50 give top 2, left 2,
    /// bottom 1, right -1.
    /// </summary>
    public void SetBounds(Rect bounds)
    {
        SetTop((float)(_viewport.Width / bounds.Width));
        SetLeft((float)(_viewport.Height / bounds.Height));
        SetBottom(-1f - ((float)((bounds.X - _viewport.X) / _viewport.Width) * 2f - 1f) * GetTop());
        SetRight(((float)((bounds.Y - _viewport.Y) / _viewport.Height) * 2f - 1f) * GetLeft() + 1f);
    }
}

/*
 * Computes a sonar region's screen rectangle with its x coordinates mirrored across the control's
 * width, so the region's end corner becomes the top-left corner.
 */
using System;
using System.Windows;

/// <summary>
/// Sonar pane whose screen area is mirrored horizontally across the owning control.
/// </summary>
public sealed class SidescanPane : RefreshableVisual
{
    public SidescanPane(SonarTrackControl owner, SonarSample sample, SonarChannelViewModel channel)
        : base(owner, sample, channel)
    {
    }

    protected override Rect GetScreenBounds(SonarTrackControl control)
    {
        Point near = control.FindScreenPoint(GetRegion().EndSample, GetRegion().EndRange).Value;
        Point far = control.FindScreenPoint(GetRegion().StartSample, GetRegion().StartRange).Value;
        // Mirrors x, e.g. width 500 and near.X 120 give 380.
        Point topLeft = new Point(control.RenderSize.Width - near.X, near.Y);
        Point bottomRight = new Point(control.RenderSize.Width - far.X, far.Y);
        // The +1 makes edges inclusive; Math.Max clamps inverted corners to zero size.
        return new Rect(topLeft.X, topLeft.Y, Math.Max(0d, bottomRight.X + 1d - topLeft.X), Math.Max(0d, bottomRight.Y + 1d - topLeft.Y));
    }
}

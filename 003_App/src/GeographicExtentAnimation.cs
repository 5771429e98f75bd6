/*
 * Animates a geographic extent from one rectangle to another for WPF storyboards. From and To are
 * dependency properties, an optional easing function reshapes the clock's progress, and
 * GetCurrentValue moves each of the four edges independently toward its target.
 */
using LorroZo.Core.Geo.Geometry;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Rectangle = LorroZo.Core.Geo.Geometry.GeographicExtent;

//---------------------------------------------------------------------------
/// <summary>
/// Storyboards animation for when the map focuses in on the extent selected
/// </summary>
internal sealed class GeographicExtentAnimation : AnimationTimeline
{
    public static readonly DependencyProperty FromProperty;
    public static readonly DependencyProperty ToProperty;
    private IEasingFunction easingFunction;

    static GeographicExtentAnimation()
    {
        FromProperty = DependencyProperty.Register("From", typeof(Rectangle), typeof(GeographicExtentAnimation));
        ToProperty = DependencyProperty.Register("To", typeof(Rectangle), typeof(GeographicExtentAnimation));
    }

    public GeographicExtentAnimation()
    { }

    public Rectangle From
    {
        get => (Rectangle)GetValue(FromProperty);
        set => SetValue(FromProperty, value);
    }

    public Rectangle To
    {
        get => (Rectangle)GetValue(ToProperty);
        set => SetValue(ToProperty, value);
    }

    /// <summary>
    /// Lets the animation be applied only to properties of the GeographicExtent type aliased here
    /// as Rectangle.
    /// </summary>
    public override Type TargetPropertyType => typeof(Rectangle);

    /// <summary>
    /// Freezable needs this to make fresh instances when the timeline is cloned.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new GeographicExtentAnimation();
    }

    public IEasingFunction GetEasingFunction()
    {
        return easingFunction;
    }

    public void SetEasingFunction(IEasingFunction easingFunction)
    {
        this.easingFunction = easingFunction;
    }

    public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
    {
        // With no easing set, progress is used linearly as given by the clock, from 0 at the start
        // to 1 at the end.
        var progress = GetEasingFunction() != null
            ? GetEasingFunction().Ease(animationClock.CurrentProgress.Value)
            : animationClock.CurrentProgress.Value;

        // Each edge moves by its share of the distance: From.MinLongitude 10, To.MinLongitude 20
        // and progress 0.25 give 10 + 10 × 0.25 = 12.5. The default origin and destination values
        // are ignored, so From and To must both be set.
        var minLon = (To.MinLongitude - From.MinLongitude) * progress;
        var maxLon = (To.MaxLongitude - From.MaxLongitude) * progress;
        var minLat = (To.MinLatitude - From.MinLatitude) * progress;
        var maxLat = (To.MaxLatitude - From.MaxLatitude) * progress;

        var result = new Rectangle()
        {
            MinLongitude = From.MinLongitude + minLon,
            MaxLongitude = From.MaxLongitude + maxLon,
            MinLatitude = From.MinLatitude + minLat,
            MaxLatitude = From.MaxLatitude + maxLat,
        };

        return result;
    }
}

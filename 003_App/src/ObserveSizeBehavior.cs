/*
 * Setting the Observe attached property to true on a FrameworkElement subscribes a shared static
 * handler to its SizeChanged event. Each resize then copies ActualWidth and ActualHeight into the
 * ObservedWidth and ObservedHeight attached properties, so bindings can read the element's
 * rendered size through them. Setting Observe back to false unsubscribes the handler, and the
 * observed values keep whatever they last held.
 */
using System.Windows;

/// <summary>
///     Attached properties that publish an element's actual width and height for data binding.
/// </summary>
internal sealed class ObserveSizeBehavior
{
    /// <summary>
    /// Defaults to false, and every change is routed to OnObserveWidthChanged, which attaches or
    /// detaches the size handler.
    /// </summary>
    public static readonly DependencyProperty ObserveProperty =
        DependencyProperty.RegisterAttached("MvvmHelpersObserveWidth", typeof(bool), typeof(ObserveSizeBehavior), new UIPropertyMetadata(false, new PropertyChangedCallback(OnObserveWidthChanged)));
    /// <summary>
    /// Written only by the size handler, so it stays at 0.0 until the first SizeChanged after
    /// observing starts.
    /// </summary>
    public static readonly DependencyProperty ObservedWidthProperty =
        DependencyProperty.RegisterAttached("MvvmHelpersObservedWidth", typeof(double), typeof(ObserveSizeBehavior), new UIPropertyMetadata(0.0));
    public static readonly DependencyProperty ObservedHeightProperty =
        DependencyProperty.RegisterAttached("MvvmHelpersObservedHeight", typeof(double), typeof(ObserveSizeBehavior), new UIPropertyMetadata(0.0));

    public static bool GetObserve(FrameworkElement frameworkElement)
    {
        return (bool)frameworkElement.GetValue(ObserveProperty);
    }

    public static void SetObserve(FrameworkElement frameworkElement, bool observe)
    {
        frameworkElement.SetValue(ObserveProperty, observe);
    }

    static void OnObserveWidthChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
    {
        // Only FrameworkElements raise SizeChanged, so any other target is ignored.
        if(!(depObj is FrameworkElement frameworkElement))
        {
            return;
        }
        if(!(e.NewValue is bool))
        {
            return;
        }
        if((bool)e.NewValue)
        {
            // The handler is static, so the element holds no reference to any instance of this
            // class.
            frameworkElement.SizeChanged += OnFrameworkElementSizeChanged;
        }
        else
        {
            frameworkElement.SizeChanged -= OnFrameworkElementSizeChanged;
        }
    }

    private static void OnFrameworkElementSizeChanged(object sender, RoutedEventArgs e)
    {
        // Records the size only when the event came from the element the handler is attached to.
        if(sender != e.OriginalSource)
        {
            return;
        }
        if(!(e.OriginalSource is FrameworkElement frameworkElement))
        {
            return;
        }
        // Width and height are always written together from the same event.
        SetObservedWidth(frameworkElement, frameworkElement.ActualWidth);
        SetObservedHeight(frameworkElement, frameworkElement.ActualHeight);
    }

    public static double GetObservedWidth(DependencyObject frameworkElement)
    {
        return (double)frameworkElement.GetValue(ObservedWidthProperty);
    }

    public static void SetObservedWidth(DependencyObject frameworkElement, double observedWidth)
    {
        frameworkElement.SetValue(ObservedWidthProperty, observedWidth);
    }

    public static double GetObservedHeight(DependencyObject frameworkElement)
    {
        return (double)frameworkElement.GetValue(ObservedHeightProperty);
    }

    public static void SetObservedHeight(DependencyObject frameworkElement, double observedHeight)
    {
        frameworkElement.SetValue(ObservedHeightProperty, observedHeight);
    }
}

/*
 * Opens a sliding panel when the mouse enters an attached element and closes it once the pointer
 * has stayed away from the panel. Entry opens the panel, suspends hit testing and starts a 100 ms
 * poll. A poll that finds the pointer outside both the recorded screen rectangle and the panel
 * starts a one-second countdown, which the pointer's return cancels. When the countdown fires,
 * both timers are dropped, the panel returns to its resting state and hit testing resumes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevComponents.WPF.Controls;

internal sealed class SlidingPanelHover
{
    private readonly SlidingContentControl sliderControl;
    private readonly SlidingContentControlState state;
    private readonly FrameworkElement attachedElement;
    private DispatcherTimer _visibilityTimer;
    private DispatcherTimer _closePopupTimer;

    private Rect allowedArea;

    internal SlidingPanelHover(FrameworkElement attachedElement, SlidingContentControl slider,
        SlidingContentControlState state = SlidingContentControlState.Floating)
    {
        this.attachedElement = attachedElement;
        sliderControl = slider;
        this.state = state;
        // The panel starts in the given resting state, which VisibilityTimer_OnTick restores on
        // close.
        slider.State = state;

        this.attachedElement.MouseEnter += ElementMouseEnter;
    }

    private void ElementMouseEnter(object sender, MouseEventArgs e)
    {
        // Stops the poll left from an earlier entry before a new one replaces it.
        _closePopupTimer?.Stop();
        sliderControl.State = SlidingContentControlState.Open;

        HitTestSuspender.GetInstance().DisableHitTest();

        // The rectangle is captured once per entry and is not refreshed while the panel stays
        // open.
        SetAllowedArea();
        // This DispatcherTimer constructor starts the timer immediately.
        _closePopupTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Normal,
            CheckMouseEventTimer_OnTick, attachedElement.Dispatcher);
    }

    private void SetAllowedArea()
    {
        var topleft = sliderControl.PointToScreen(new Point());
        var bottomright = sliderControl.PointToScreen(new Point(sliderControl.ActualWidth, sliderControl.ActualHeight));
        allowedArea = new Rect(topleft, bottomright);
    }

    public static Point GetMouseScreenPosition()
    {
        var point = System.Windows.Forms.Control.MousePosition;
        return new Point(point.X, point.Y);
    }

    private void CheckMouseEventTimer_OnTick(object sender, EventArgs eventArgs)
    {
        var isMouseWithinAllowedArea = false;
        try
        {
            // A failure while reading the pointer position is swallowed and counts as outside.
            isMouseWithinAllowedArea = allowedArea.Contains(GetMouseScreenPosition());
        }
        catch (Exception)
        {
        }

        if (!isMouseWithinAllowedArea && !sliderControl.IsMouseOver)
        {
            // Only one countdown is created while the pointer stays out, so repeated polls do not
            // restart the one-second wait.
            if (_visibilityTimer == null)
                _visibilityTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000), DispatcherPriority.Normal,
                    VisibilityTimer_OnTick, attachedElement.Dispatcher);
        }
        else
        {
            if (_visibilityTimer != null)
            {
                _visibilityTimer.Stop();
                _visibilityTimer = null;
            }
        }
    }


    private void VisibilityTimer_OnTick(object sender, EventArgs e)
    {
        _closePopupTimer.Stop();
        _closePopupTimer = null;
        _visibilityTimer.Stop();
        _visibilityTimer = null;
        sliderControl.State = state;

        HitTestSuspender.GetInstance().EnableHitTest();
    }
}

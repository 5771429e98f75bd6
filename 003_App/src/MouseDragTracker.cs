/*
 * Follows pointer movement over an element during a drag. A DispatcherTimer built with a callback
 * starts at once, so the position is sampled every 20 ms on the element's dispatcher. The timer
 * stops when all three mouse buttons are released.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

public sealed class MouseDragTracker
{
	FrameworkElement _TargetElement;
	Point _EndPoint;
	DispatcherTimer _PanTimer;
	Point _StartPoint;

	internal MouseDragTracker(FrameworkElement targetElement)
	{
		_TargetElement = targetElement;

		// Mouse position
		_StartPoint = Mouse.GetPosition(targetElement);

		_EndPoint   = _StartPoint;

		// Prepare the timer
		_PanTimer = new DispatcherTimer(
			TimeSpan.FromMilliseconds(20.0),
			DispatcherPriority.Normal, PanTimer_Tick, targetElement.Dispatcher);
	}

	/// <summary>
	/// Gives the movement between the last two samples, not the total since the drag began.
	/// </summary>
	internal Vector GetDelta()
	{
		return _EndPoint - _StartPoint;
	}

	private void PanTimer_Tick(object sender, System.EventArgs e)
	{
		// Sliding the sample window makes each delta cover one tick; moving from x 100 to 130 over
		// two ticks gives two deltas of about 15 each, if the pointer moves evenly.
		_StartPoint = _EndPoint;
		_EndPoint   = Mouse.GetPosition(_TargetElement);

		// The drag is over once no mouse button is held down.
		if (Mouse.LeftButton == MouseButtonState.Released
			&& Mouse.RightButton == MouseButtonState.Released
			&& Mouse.MiddleButton == MouseButtonState.Released)
		{
			_PanTimer.Stop();
		}
	}
}

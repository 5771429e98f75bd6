/*
 * While the left mouse button is held down in the control, a 100 ms timer repeatedly executes the
 * ZoomChanged command with ZoomSlider's current Value. On release, the value snaps back to 0 and
 * the timer stops.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace App.Commands
{
    public sealed partial class HoldToZeroSlider : UserControl
    {
        private DispatcherTimer zoomTimer;
        private bool zooming;

        public static DependencyProperty ZoomChangedProperty =
            DependencyProperty.Register("ZoomChanged", typeof(ICommand), typeof(HoldToZeroSlider));

        public ICommand ZoomChanged
        {
            get { return (ICommand)GetValue(ZoomChangedProperty); }
            set { SetValue(ZoomChangedProperty, value); }
        }

        public HoldToZeroSlider()
        {
            InitializeComponent();

            zoomTimer = new DispatcherTimer(DispatcherPriority.Normal);
            zoomTimer.Tick += (s, e) =>
            {
                if (zooming && ZoomChanged != null)
                    ZoomChanged.Execute(ZoomSlider.Value);
            };
            zoomTimer.Interval = System.TimeSpan.FromMilliseconds(100);

            // Passing true makes these handlers run even when a child element has already marked
            // the mouse event handled, as slider parts typically do.
            this.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler((s, e) => { zooming = true; zoomTimer.Start(); }), true);
            // Clearing zooming before resetting the value means no tick sends the command with 0
            // from here.
            this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler((s, e) => { zooming = false; ZoomSlider.Value = 0; if (zoomTimer != null) zoomTimer.Stop(); }), true);
        }
    }
}

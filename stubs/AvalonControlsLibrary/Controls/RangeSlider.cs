// Stand-in for AC.AvalonControlsLibrary.Controls.RangeSlider (AvalonControlsLibrary): a plain WPF
// control holding a range and a selected part of it, with only the members the App calls.
using System.Windows.Controls;

namespace AC.AvalonControlsLibrary.Controls
{
    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    public class RangeSlider : Control
    {
        public event RangeSelectionChangedEventHandler RangeSelectionChanged;

        public long RangeStart { get; set; }

        public long RangeStop { get; set; }

        public long RangeStartSelected { get; private set; }

        public long RangeStopSelected { get; private set; }

        /// <summary>
        /// The smallest span the selection may have.
        /// </summary>
        public long MinRange { get; set; }

        /// <summary>
        /// Selects the span and raises RangeSelectionChanged.
        /// </summary>
        public void SetSelectedRange(long selectionStart, long selectionStop)
        {
            RangeStartSelected = selectionStart;
            RangeStopSelected = selectionStop;
            RangeSelectionChanged?.Invoke(this, new RangeSelectionChangedEventArgs(selectionStart, selectionStop));
        }
    }
}

// Stand-in for AC.AvalonControlsLibrary.Controls.RangeSelectionChangedEventArgs (AvalonControlsLibrary).
using System;

namespace AC.AvalonControlsLibrary.Controls
{
    public class RangeSelectionChangedEventArgs : EventArgs
    {
        public RangeSelectionChangedEventArgs(long newRangeStart, long newRangeStop)
        {
            NewRangeStart = newRangeStart;
            NewRangeStop = newRangeStop;
        }

        public long NewRangeStart { get; }

        public long NewRangeStop { get; }
    }
}

/*
 * Dialog that passes its options unchanged to the DialogBase constructor.
 */
using System.Windows.Controls;

namespace Views {
    public sealed class GpsDepthTrackDialog : DialogBase
    {
        public GpsDepthTrackDialog(DialogOptions options) : base(options) {
        }
    }
}

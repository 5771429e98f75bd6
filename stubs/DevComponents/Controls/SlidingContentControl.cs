// Stands in for DevComponents.WPF.Controls.SlidingContentControl: a plain WPF content control; State only holds the slide state it is given.
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    public class SlidingContentControl : ContentControl
    {
        public SlidingContentControlState State { get; set; }
    }
}

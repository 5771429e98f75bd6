// Stands in for DevComponents.WPF.Controls.AdvTabularControl: a plain WPF selector; its SelectionChangedEvent is the selector's.
using System.Windows.Controls.Primitives;

namespace DevComponents.WPF.Controls
{
    public class AdvTabularControl : Selector
    {
    }
}

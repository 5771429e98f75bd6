/*
 * Moves keyboard focus to the Editor child once the view has loaded.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Views
{
    public sealed partial class FocusableView : UserControl
    {
        public FocusableView()
        {
            InitializeComponent();
            // Focus is set on Loaded because Editor cannot take focus before it is in the visual
            // tree.
            this.Loaded += (s, e) =>
            {
                FocusManager.SetFocusedElement(this, Editor);
            };
        }
    }
}

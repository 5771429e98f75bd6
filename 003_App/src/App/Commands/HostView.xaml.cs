/*
 * Once loaded, makes ContentHost the focused element within this view's focus scope.
 */
using System.Windows.Controls;

namespace App.Commands
{
    public sealed partial class HostView : UserControl
    {
        public HostView()
        {
            InitializeComponent();
            this.Loaded += (s, e) => { System.Windows.Input.FocusManager.SetFocusedElement(this, ContentHost); };
        }
    }
}

/*
 * Gives the view a hover handler that slides SlidingContent in from the right over ContentBorder.
 */
using System.Windows.Controls;
using DevComponents.WPF.Controls;

namespace Views
{
    public sealed partial class SlidingPanelView : UserControl
    {
        /// <summary>
        /// Kept in a field so the handler lives as long as the view.
        /// </summary>
        private SlidingPanelHover _handler;
        public SlidingPanelView()
        {
            InitializeComponent();
            _handler = new SlidingPanelHover(ContentBorder, SlidingContent, SlidingContentControlState.Right);
        }
    }
}

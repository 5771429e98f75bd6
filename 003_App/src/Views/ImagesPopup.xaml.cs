using System.Windows.Controls.Primitives;

namespace Views
{
    /// <summary>
    /// The popup over the main window that pages through a waypoint's images; its data context is
    /// the waypoint's image collection.
    /// </summary>
    public sealed partial class ImagesPopup : Popup
    {
        public ImagesPopup()
        {
            InitializeComponent();
        }
    }
}

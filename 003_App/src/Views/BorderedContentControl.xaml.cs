/*
 * Code-behind for a sealed WPF user control whose constructor just loads its markup.
 */
namespace Views {
    
    
    /// <summary>
    /// BorderedContentControl
    /// </summary>
    public sealed partial class BorderedContentControl : System.Windows.Controls.UserControl {
        
        public BorderedContentControl() {
            // Skipping this call leaves the elements declared in the markup uncreated.
            this.InitializeComponent();
        }
    }
}

/*
 * A WPF user control that loads its XAML content when constructed and exposes the panel background
 * property.
 */
namespace App.Views {
    
    
    /// <summary>
    /// ContentPanel
    /// </summary>
    public sealed partial class ContentPanel : System.Windows.Controls.UserControl {
        
        public ContentPanel() {
            InitializeComponent();
        }

        /// <summary>
        /// AddOwner reuses Panel's Background property instead of registering a new one.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ContentBackgroundProperty = 
            System.Windows.Controls.Panel.BackgroundProperty.AddOwner(typeof(ContentPanel));
    }
}

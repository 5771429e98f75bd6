/*
 * A user control whose bool dependency property, defaulting to true, decides when the control
 * loads whether FillGrid is shown or collapsed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Views
{
    /// <summary>
    /// Interaction logic for FillColourView.xaml
    /// </summary>
    public sealed partial class FillColourView : UserControl
    {
        public FillColourView()
        {
            InitializeComponent();
            Loaded += FillColourView_Loaded;
        }

        /// <summary>
        /// AffectsRender makes a change re-render the control, but FillGrid's visibility is set
        /// from this value only in the Loaded handler.
        /// </summary>
        public static readonly DependencyProperty FillColourVisibilityProperty =
            DependencyProperty.Register(StringTable.Lookup(303876555), typeof(bool), typeof(FillColourView),
            new FrameworkPropertyMetadata (true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool FillColourVisibility
        {
            get
            {
                return (bool)GetValue(FillColourVisibilityProperty);
            }
            set
            {
                SetValue(FillColourVisibilityProperty, value);
            }
        }
        void FillColourView_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapsed, not Hidden, so a false value also frees the grid's layout space.
            FillGrid.Visibility = FillColourVisibility ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

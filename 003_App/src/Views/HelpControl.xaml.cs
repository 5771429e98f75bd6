using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using LorroZo.Utils;

namespace Views
{
    /// <summary>
    /// Interaction logic for HelpControl.xaml
    /// </summary>
    public sealed partial class HelpControl : UserControl
    {
        /// <summary>
        /// Shared Windows Forms form, created once for all instances of this control.
        /// </summary>
        private static System.Windows.Forms.Form emptyHelpForm = new System.Windows.Forms.Form();

        #region Dependency Properties

        /// <summary>
        /// gets or sets Help File Name
        /// </summary>
        public string HelpFileName
        {
            get { return (string)GetValue(HelpFileNameProperty); }
            set { SetValue(HelpFileNameProperty, value); }
        }

        /// <summary>
        /// Helper: Help File Name Dependency property
        /// </summary>
        public static readonly DependencyProperty HelpFileNameProperty =
            DependencyProperty.Register(Strings.HelpFileNamePropertyName,
                typeof(string),
                typeof(HelpControl));

        /// <summary>
        /// gets or sets Help Context ID
        /// </summary>
        public int HelpContextId
        {
            get { return (int)GetValue(HelpContextIdProperty); }
            set { SetValue(HelpContextIdProperty, value); }
        }

        /// <summary>
        /// Helper: Help Context ID Dependency property
        /// </summary>
        public static readonly DependencyProperty HelpContextIdProperty =
            DependencyProperty.Register(Strings.HelpContextIDPropertyName,
                typeof(int),
                typeof(HelpControl));

        #endregion // Dependency Properties

        /// <summary>
        /// The help file path is resolved on Loaded rather than here, because the HelpFileName
        /// binding has not been applied yet during construction.
        /// </summary>
        public HelpControl()
        {
            InitializeComponent();
            this.Loaded += OnScreenLoaded;
        }

        /// <summary>
        /// Fires when Screen is loaded
        /// </summary>
        /// <param name="sender">This screen object</param>
        /// <param name="e">Event arguments</param>
        void OnScreenLoaded(object sender, EventArgs e)
        {
            // The path is relative to the working directory, under Content. If HelpFileName is
            // unset, the path ends in the folder name alone.
            helpViewer.RTFFileName = string.Format(@"Content\{0}", HelpFileName);
        }

        /// <summary>
        /// Handles Button Click event.  Opens the help topic.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Argument</param>
        private void BtnHelp_Click(object sender, RoutedEventArgs e)
        {
            // The topic is looked up by the numeric context id in text form. If HelpContextId is
            // unset, the int default of 0 is used.
            HelpProvider.ShowHelpTopic(HelpContextId.ToString());
        }
    }
}

namespace Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using DevComponents.WPF.Controls;
    using System.Windows.Markup;
    using System;

    public sealed class MosaicSegmentColorScheme : UserControl, IComponentConnector
    {
        public static readonly DependencyProperty ShowColourSchemeControlsProperty = DependencyProperty.Register(
            "ShowColourSchemeControls",
            typeof(Boolean),
            typeof(MosaicSegmentColorScheme),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public Boolean ShowColourSchemeControls
        {
            get { return (Boolean)GetValue(ShowColourSchemeControlsProperty); }
            set { SetValue(ShowColourSchemeControlsProperty, value); }
        }

        internal TextBlock schemeLabel;
        internal EnumPicker schemePicker;

        private bool _contentLoaded;

        public MosaicSegmentColorScheme()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            var resourceLocater = new Uri("/LorroZo;V2.2.60.0;component/ui/controls/mosaiccontrol/mosaicsegmentcolorscheme.xaml",UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateHandler(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.schemeLabel = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 2:
                    this.schemePicker = ((DevComponents.WPF.Controls.EnumPicker)(target));
                    return;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!ShowColourSchemeControls)
            {
                schemePicker.Visibility = Visibility.Collapsed;
                schemeLabel.Visibility = Visibility.Collapsed;

            }
        }
    }
}

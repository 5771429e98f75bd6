/*
 * Edits a sidescan range as a lower/upper pair of doubles through a range slider that works in
 * integer tenths, so values are multiplied by 10 going to the slider and divided by 10 coming
 * back. Changing Range moves the slider; moving the slider builds a clamped Range. Setting
 * BindingPath binds Range one-way-to-source onto the current DataContext, which pushes each new
 * Range into the view model. DataContext must therefore be set before BindingPath.
 */
namespace App.Commands {
    
    
    public sealed partial class SidescanRangeEditor : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Parameterless form, for XAML use; MaxRange, BindingPath and DataContext are expected to
        /// be set afterwards.
        /// </summary>
        public SidescanRangeEditor() {
            this.InitializeComponent();
            this.Slider.RangeSelectionChanged += this.OnSliderRangeSelectionChanged;

            // The slider's lower end is 0, matching the clamp of lower values to 0 in
            // OnSliderRangeSelectionChanged.
            this.Slider.MinRange = 0;

            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// Set order matters: DataContext comes before BindingPath, so the binding built in
        /// OnBindingPathChanged uses this view model as its source. Range is set after BindingPath,
        /// so the starting range is pushed into the bound path.
        /// </summary>
        public SidescanRangeEditor(double maxRange, LorroZo.Models.Mosaic.SidescanRange range, System.ComponentModel.INotifyPropertyChanged propertyChangedSource, string bindingPath, LorroZo.ViewModels.Mosaic.MosaicSegmentViewModel viewModel)
        {
            this.InitializeComponent();
            this.Slider.MinRange = 0;
            this.MaxRange = maxRange;
            this.DataContext = viewModel;
            this.BindingPath = bindingPath;
            Range = range;

            // Subscribed last, so any selection event raised while Range set the slider above is
            // not handled here.
            this.Slider.RangeSelectionChanged += this.OnSliderRangeSelectionChanged;
        }

        // Using a DependencyProperty as the backing store for Range.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty RangeProperty =
            System.Windows.DependencyProperty.Register(
                StringTable.Lookup(-543062995),
                typeof(LorroZo.Models.Mosaic.SidescanRange),
                typeof(SidescanRangeEditor),
                new System.Windows.FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new System.Windows.PropertyChangedCallback(SidescanRangeEditor.OnRangeChanged),
                    BindsTwoWayByDefault = false
                });

        // Using a DependencyProperty as the backing store for MaxRange.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty MaxRangeProperty =
            System.Windows.DependencyProperty.Register(
                StringTable.Lookup(-543143888),
                typeof(double),
                typeof(SidescanRangeEditor),
                new System.Windows.FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = new System.Windows.PropertyChangedCallback(SidescanRangeEditor.OnMaxRangeChanged)
                });

        // Property for binding - the path in DataContext to bind to
        public static readonly System.Windows.DependencyProperty BindingPathProperty =
            System.Windows.DependencyProperty.Register(
                StringTable.Lookup(-543143903),
                typeof(string),
                typeof(SidescanRangeEditor),
                 new System.Windows.FrameworkPropertyMetadata()
                 {
                     PropertyChangedCallback = new System.Windows.PropertyChangedCallback(SidescanRangeEditor.OnBindingPathChanged)
                 });

        private void OnDataContextChanged(object s, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            object newValue = e.NewValue;
        }

        public string BindingPath
        {
            get { return (string)this.GetValue(SidescanRangeEditor.BindingPathProperty); }
            set
            {
                if (value != this.BindingPath)
                    this.SetValue(BindingPathProperty, value);
            }
        }

        public LorroZo.Models.Mosaic.SidescanRange Range
        {
            get { return (LorroZo.Models.Mosaic.SidescanRange)this.GetValue(SidescanRangeEditor.RangeProperty); }
            set
            {
                // SetValue is skipped when the values compare equal under SidescanRange's !=
                // operator, so no change callback or binding update fires.
                if (value != this.Range)
                    this.SetValue(RangeProperty, value);
            }
        }

        /// <summary>
        /// Converts Range to slider units by truncating tenths. For example, 2.57 to 14.3 becomes a
        /// selection of 25 to 143.
        /// </summary>
        private static void OnRangeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SidescanRangeEditor editor = (SidescanRangeEditor)d;

            editor.Slider.SetSelectedRange((int)(((LorroZo.Models.Mosaic.SidescanRange)e.NewValue).lower_limit * 10), (int)(((LorroZo.Models.Mosaic.SidescanRange)e.NewValue).upper_limit * 10));
        }

        private static void OnBindingPathChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SidescanRangeEditor editor = (SidescanRangeEditor)d;
            // A new binding replaces any earlier one on RangeProperty. Its Source is the
            // DataContext at this moment, so a later DataContext change does not redirect it.
            System.Windows.Data.BindingOperations.SetBinding(editor, SidescanRangeEditor.RangeProperty, new System.Windows.Data.Binding(editor.BindingPath)
            {
                Source = editor.DataContext,
                Mode = System.Windows.Data.BindingMode.OneWayToSource
            });
        }

        private static void OnMaxRangeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SidescanRangeEditor editor = (SidescanRangeEditor)d;
            // Converts MaxRange to tenths, but never less than 1. For example, 25.5 gives 255,
            // while 0.05 truncates to 0 and is raised to 1.
            editor.Slider.RangeStop = System.Math.Max(1, (int)((double)e.NewValue * 10));
        }

        public double MaxRange
        {
            get { return (double)this.GetValue(SidescanRangeEditor.MaxRangeProperty); }
            set
            {
                if (value != this.MaxRange) this.SetValue(MaxRangeProperty, value);
            }
        }

        /// <summary>
        /// Turns a slider selection back into model units and clamps it into 0..MaxRange.
        /// </summary>
        private void OnSliderRangeSelectionChanged(object sender, AC.AvalonControlsLibrary.Controls.RangeSelectionChangedEventArgs args)
        {
            double lower = System.Math.Max(0d, args.NewRangeStart / 10d);
            // For example, with a stop of 120 and a MaxRange of 10, 12.0 is cut to 10.
            double upper = System.Math.Min(this.MaxRange, args.NewRangeStop / 10d);
            // Keeps the pair ordered: if clamping put upper below lower, lower is lowered to
            // match.
            lower = System.Math.Min(lower, upper);
            LorroZo.Models.Mosaic.SidescanRange newRange = new LorroZo.Models.Mosaic.SidescanRange(lower, upper);

            // Assigning Range also runs OnRangeChanged, which writes the selection back to the
            // slider in tenths.
            if (this.Range != newRange)
                this.Range = newRange;
        }

        /// <summary>
        /// Resets the selection to the whole span from 0 to MaxRange, which also pushes it to the
        /// slider and the bound path.
        /// </summary>
        private void RangeButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            LorroZo.Models.Mosaic.SidescanRange fullRange = new LorroZo.Models.Mosaic.SidescanRange(0, this.MaxRange);

            if (this.Range != fullRange)
                this.Range = fullRange;
        }
    }
}

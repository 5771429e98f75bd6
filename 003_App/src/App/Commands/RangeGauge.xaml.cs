/*
 * A range slider for choosing a sidescan range from zero up to MaxRange. The inner slider counts
 * in integer tenths, so values are multiplied by 10 on the way in and divided by 10 on the way
 * out. Range changes go to the slider. Slider changes come back as a clamped SidescanRange. A
 * OneWayToSource binding, built when BindingPath changes, pushes Range into the DataContext object
 * at that path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LorroZo.Models.Mosaic;
using System.ComponentModel;
using AC.AvalonControlsLibrary.Controls;

namespace App.Commands
{
    /// <summary>
    /// Interaction logic for RangeGauge.xaml
    /// </summary>
    public sealed partial class SidescanRangeSlider : UserControl
    {
        public SidescanRangeSlider()
        {
            this.InitializeComponent();
                SelectionSlider.RangeSelectionChanged += SelectionSlider_RangeSelectionChanged;
                // Zero means the slider lets the two thumbs meet.
                SelectionSlider.MinRange = 0;

            this.DataContextChanged += SidescanRangeSlider_DataContextChanged;
            
        }
        public SidescanRangeSlider(double MaxRValue, SidescanRange ExistingValues, INotifyPropertyChanged model, string BindingPath, MosaicSegmentViewModel datacontext)
        {
            this.InitializeComponent();

            // The order below matters: DataContext has to be set before BindingPath, because the
            // binding takes its source from DataContext at that moment. Range is set last, so its
            // value is pushed through the new binding.
            SelectionSlider.RangeSelectionChanged += SelectionSlider_RangeSelectionChanged;
            SelectionSlider.MinRange = 0;
            MaxRange = MaxRValue;
            this.DataContext = datacontext;
            this.BindingPath = BindingPath;
                Range = ExistingValues;
        }
        private void SidescanRangeSlider_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty RangeProperty =
        DependencyProperty.Register("Range", typeof(SidescanRange), typeof(SidescanRangeSlider), new FrameworkPropertyMetadata(RangeDidChange));

        private static void RangeDidChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Example: a range of 1.25 to 30 becomes slider values 12 and 300, since the cast
            // truncates the tenths.
            var control = d as SidescanRangeSlider;

            // Lower limit is passed first and upper second, the same as the SidescanRange
            // constructor order used below.
            control.SelectionSlider.SetSelectedRange((int)(((SidescanRange)e.NewValue).lower_limit * 10),
                                              (int)(((SidescanRange)e.NewValue).upper_limit * 10));
        }

        private static void BindingPathDidChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SidescanRangeSlider;

            // The source is the DataContext at the time of the call; a later DataContext change
            // does not rebuild this binding.
            var bindingexpression = new Binding(control.BindingPath);
            bindingexpression.Source = control.DataContext;
            bindingexpression.Mode = BindingMode.OneWayToSource;
            BindingOperations.SetBinding(control, RangeProperty, bindingexpression);
        }

        private static void MaxRangeDidChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SidescanRangeSlider;

            // Example: MaxRange 40 sets the slider's end to 400 tenths.
            control.SelectionSlider.RangeStop = (int)((double)e.NewValue * 10);
        }

        public static readonly DependencyProperty MaxRangeProperty =
        DependencyProperty.Register("MaxRange", typeof(double), typeof(SidescanRangeSlider), new FrameworkPropertyMetadata(MaxRangeDidChange));

        public static readonly DependencyProperty BindingPathProperty =
        DependencyProperty.Register("BindingPath", typeof(string), typeof(SidescanRangeSlider), new FrameworkPropertyMetadata(BindingPathDidChange)); 

        public string BindingPath
        {
            get { return (string)GetValue(BindingPathProperty); }
            set
            {
                // Writing the same value again is skipped, so no change callback runs.
                if (value != BindingPath)
                {
                    SetValue(BindingPathProperty, value);
                }
            }
        }
        public SidescanRange Range
        {
            get { return (SidescanRange)GetValue(RangeProperty); }
            set
            {
                if (value != Range)
                {
                        SetValue(RangeProperty, value);
                }
            }
        }


        public double MaxRange {
            get { return (double)GetValue(MaxRangeProperty); }
            set
            {
                if (value != MaxRange)
                {
                    SetValue(MaxRangeProperty, value);
                }
            }
        }
        void SelectionSlider_RangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
        {
            // Example: with MaxRange 40, a slider move to 35 to 420 gives start 3.5 and stop 40.
            // The start is kept at or above 0 and never above the stop.
            double newselectionvalue = (Math.Max(0, e.NewRangeStart / 10d));
            double maxselectionvalue = (Math.Min(MaxRange, e.NewRangeStop / 10d));

            newselectionvalue = Math.Min(newselectionvalue, maxselectionvalue);

            var range = new SidescanRange(newselectionvalue, maxselectionvalue);

            if (Range != range)
            {
                Range = range;
            }
        }

        private void Normalize_Click(object sender, RoutedEventArgs e)
        {
            // Resets the selection to the full span from 0 to MaxRange.
            var range = new SidescanRange(0.0, MaxRange);

            if (Range != range)
            {
                Range = range;
            }
        }
    }


}

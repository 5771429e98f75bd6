// Stand-in for AC.AvalonControlsLibrary.Controls.RangeSlider (AvalonControlsLibrary): a plain WPF
// control holding a range and a selected part of it, with only the members the App calls. Its
// default look (Themes/Generic.xaml) is two sliders over the range, one for each end.
using System;
using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace AC.AvalonControlsLibrary.Controls
{
    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);

    [TemplatePart(Name = "PART_StartSlider", Type = typeof(Slider))]
    [TemplatePart(Name = "PART_StopSlider", Type = typeof(Slider))]
    public class RangeSlider : Control
    {
        private long rangeStart;
        private long rangeStop;
        private Slider startSlider;
        private Slider stopSlider;

        /// <summary>
        /// Set while this control moves the sliders, so their ValueChanged is not taken for a user move.
        /// </summary>
        private bool updatingSliders;

        static RangeSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(typeof(RangeSlider)));
        }

        public event RangeSelectionChangedEventHandler RangeSelectionChanged;

        public long RangeStart
        {
            get { return rangeStart; }
            set
            {
                rangeStart = value;
                UpdateSliders();
            }
        }

        public long RangeStop
        {
            get { return rangeStop; }
            set
            {
                rangeStop = value;
                UpdateSliders();
            }
        }

        public long RangeStartSelected { get; private set; }

        public long RangeStopSelected { get; private set; }

        /// <summary>
        /// The smallest span the selection may have.
        /// </summary>
        public long MinRange { get; set; }

        /// <summary>
        /// Selects the span and raises RangeSelectionChanged. A span from code is taken as it is;
        /// the sliders only show it, clamped to the range.
        /// </summary>
        public void SetSelectedRange(long selectionStart, long selectionStop)
        {
            RangeStartSelected = selectionStart;
            RangeStopSelected = selectionStop;
            UpdateSliders();
            RangeSelectionChanged?.Invoke(this, new RangeSelectionChangedEventArgs(selectionStart, selectionStop));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (startSlider != null)
                startSlider.ValueChanged -= StartSlider_ValueChanged;
            if (stopSlider != null)
                stopSlider.ValueChanged -= StopSlider_ValueChanged;
            startSlider = GetTemplateChild("PART_StartSlider") as Slider;
            stopSlider = GetTemplateChild("PART_StopSlider") as Slider;
            if (startSlider != null)
                startSlider.ValueChanged += StartSlider_ValueChanged;
            if (stopSlider != null)
                stopSlider.ValueChanged += StopSlider_ValueChanged;
            UpdateSliders();
        }

        /// <summary>
        /// The start moves up to MinRange below the stop and no further.
        /// </summary>
        private void StartSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!updatingSliders)
                SelectByUser(Math.Max(RangeStart, Math.Min((long)Math.Round(e.NewValue), RangeStopSelected - MinRange)), RangeStopSelected);
        }

        /// <summary>
        /// The stop moves down to MinRange above the start and no further.
        /// </summary>
        private void StopSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!updatingSliders)
                SelectByUser(RangeStartSelected, Math.Min(RangeStop, Math.Max((long)Math.Round(e.NewValue), RangeStartSelected + MinRange)));
        }

        /// <summary>
        /// A move that leaves the selection as it is only puts the moved slider back.
        /// </summary>
        private void SelectByUser(long selectionStart, long selectionStop)
        {
            if (selectionStart == RangeStartSelected && selectionStop == RangeStopSelected)
                UpdateSliders();
            else
                SetSelectedRange(selectionStart, selectionStop);
        }

        private void UpdateSliders()
        {
            updatingSliders = true;
            UpdateSlider(startSlider, RangeStartSelected);
            UpdateSlider(stopSlider, RangeStopSelected);
            updatingSliders = false;
        }

        private void UpdateSlider(Slider slider, long value)
        {
            if (slider == null)
                return;
            slider.Minimum = RangeStart;
            slider.Maximum = RangeStop;
            slider.Value = value;
        }
    }
}

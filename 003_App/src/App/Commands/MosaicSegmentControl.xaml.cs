/*
 * Keeps a range slider and a MosaicSegmentViewModel in sync in both directions. When the slider
 * selection moves, the new range is pushed into the segment through update_visible_range. When the
 * segment raises property changes, which arrive through a weak listener, its bounds and visible
 * range are written back to the slider. Each time the DataContext becomes a segment, the listener
 * moves from the old segment to the new one and the slider is seeded from it. A DataContext that
 * is not a segment leaves the previous segment attached.
 */
using System.ComponentModel;
using System.Windows;
using AC.AvalonControlsLibrary.Controls;
using LorroZo.ViewModels.Mosaic;

namespace App.Commands
{
    /// <summary>
    /// Interaction logic for MosaicSegmentControl.xaml
    /// </summary>
    public sealed partial class MosaicSegmentView
    {
        private MosaicSegmentViewModel m_segment;
        /// <summary>
        /// Registered through PropertyChangedEventManager, so the segment reaches this view only
        /// through a weak subscription.
        /// </summary>
        private readonly WeakEventListener<PropertyChangedEventArgs> m_weakEventManager;

        public MosaicSegmentView()
        {
            InitializeComponent();

            RangeSlider.RangeSelectionChanged += RangeSliderBar_OnRangeSelectionChanged;

            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is MosaicSegmentViewModel)
                {
                    // Detaching first stops a previous segment from still driving the slider after
                    // the switch.
                    if (m_segment != null)
                        PropertyChangedEventManager.RemoveListener(m_segment, m_weakEventManager, string.Empty);

                    m_segment = e.NewValue as MosaicSegmentViewModel;
                    RangeSlider.RangeStart = m_segment.StartTimeMS;
                    RangeSlider.RangeStop = m_segment.EndTimeMS;
                    RangeSlider.SetSelectedRange(m_segment.VisibleStartTimeMS, m_segment.VisibleEndTimeMS);
                    PropertyChangedEventManager.AddListener(m_segment, m_weakEventManager, string.Empty);
                }
            };

            // This is assigned after the DataContextChanged lambda is attached, but the lambda
            // reads the field only when it runs, so later context changes see the listener.
            m_weakEventManager = new WeakEventListener<PropertyChangedEventArgs>(SegmentOnPropertyChanged);
        }

        private void RangeSliderBar_OnRangeSelectionChanged(object sender, RangeSelectionChangedEventArgs e)
        {
            // The slider values are truncated to int, so a start of 1500.7 becomes 1500. Changes
            // made while no segment is attached are dropped.
            m_segment?.update_visible_range((int)e.NewRangeStart, (int)e.NewRangeStop);
        }

        /// <summary>
        ///     The segment model has changed.
        /// </summary>
        /// <param name="sender">Unused sender</param>
        /// <param name="e">Information about the specific property that changed.</param>
        private void SegmentOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The selection is only re-applied when the model differs from the slider. This skips
            // the echo of a change the slider itself pushed through update_visible_range. Note
            // that && binds tighter than ||.
            if (e.PropertyName == nameof(MosaicSegmentViewModel.VisibleStartTimeMS) && m_segment.VisibleStartTimeMS != RangeSlider.RangeStartSelected ||
                e.PropertyName == nameof(MosaicSegmentViewModel.VisibleEndTimeMS) && m_segment.VisibleEndTimeMS != RangeSlider.RangeStopSelected)
            {
                RangeSlider.SetSelectedRange(m_segment.VisibleStartTimeMS, m_segment.VisibleEndTimeMS);
            }

            // The bounds are compared first so that an unchanged value is not written back to the
            // slider.
            if (e.PropertyName == nameof(MosaicSegmentViewModel.StartTimeMS))
            {
                if (m_segment.StartTimeMS != RangeSlider.RangeStart)
                    RangeSlider.RangeStart = m_segment.StartTimeMS;
            }

            if (e.PropertyName == nameof(MosaicSegmentViewModel.EndTimeMS))
            {
                if (m_segment.EndTimeMS != RangeSlider.RangeStop)
                    RangeSlider.RangeStop = m_segment.EndTimeMS;
            }
        }

        /// <summary>
        /// On load the selection is reset to the full segment span (StartTimeMS to EndTimeMS), not
        /// to the visible range seeded when the DataContext was set.
        /// </summary>
        private void MosaicSegmentControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (m_segment != null)
                RangeSlider.SetSelectedRange(m_segment.StartTimeMS, m_segment.EndTimeMS);
        }
    }
}

/*
 * Keeps a range selector and the bound SonarChannelViewModel's upper and lower limits in step in
 * both directions. Selector changes write into the view model, and view model property changes,
 * received through PropertyChangedEventManager, reset the selector's selection. Each side writes
 * only when the values differ, which stops the two updates from echoing each other.
 */
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AC.AvalonControlsLibrary.Controls;

namespace Views {
  public sealed partial class RangeFilterControl : UserControl {
    SlidingPanelHover hoverBehavior;
    SonarChannelViewModel viewModel;
    private readonly WeakEventListener<PropertyChangedEventArgs> propertyChangedListener;
    public RangeFilterControl () {
        this.InitializeComponent ();
        hoverBehavior = new SlidingPanelHover (ContentBorder, SlidingContent, DevComponents.WPF.Controls.SlidingContentControlState.Pinned);

        RangeSelector.RangeSelectionChanged += (object sender, RangeSelectionChangedEventArgs e) => {

          // Until a SonarChannelViewModel arrives as the DataContext, selection changes are
          // dropped.
          if (viewModel != null) {
            if (viewModel.RangeSliderUpperLimit != e.NewRangeStart) {
              viewModel.RangeSliderUpperLimit = e.NewRangeStart;
            }
            if (viewModel.RangeSliderLowerLimit != e.NewRangeStop) {
              viewModel.RangeSliderLowerLimit = e.NewRangeStop;
            }
          }
        };

        this.DataContextChanged += OnDataContextChanged;
        propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs> (OnViewModelPropertyChanged);
      }

    private void OnDataContextChanged (object sender, DependencyPropertyChangedEventArgs e) {
      // Any other DataContext, null included, leaves the previous view model and its subscription
      // in place.
      if (e.NewValue is SonarChannelViewModel) {
        if (viewModel != null) {
          // Unsubscribe first, or the old view model would keep moving this selector.
          System.ComponentModel.PropertyChangedEventManager.RemoveListener (viewModel, propertyChangedListener, string.Empty);
        }
        viewModel = e.NewValue as SonarChannelViewModel;
        RangeSelector.RangeStart = viewModel.RangeSliderMinUpperLimit;
        RangeSelector.RangeStop = viewModel.RangeSliderMaxLowerLimit;
        RangeSelector.SetSelectedRange (viewModel.RangeSliderUpperLimit, viewModel.RangeSliderLowerLimit);
        
        // An empty property name subscribes to changes of every property.
        System.ComponentModel.PropertyChangedEventManager.AddListener (viewModel, propertyChangedListener, string.Empty);
      }

    }

    private void OnViewModelPropertyChanged (object sender, PropertyChangedEventArgs e) {
      // && binds tighter than ||, so each looked-up property name is paired with its own
      // comparison.
      if (e.PropertyName == StringTable.Lookup (303896285) && viewModel.RangeSliderUpperLimit != RangeSelector.RangeStartSelected || e.PropertyName == StringTable.Lookup (303896429) && viewModel.RangeSliderLowerLimit != RangeSelector.RangeStopSelected) {
        RangeSelector.SetSelectedRange (viewModel.RangeSliderUpperLimit, viewModel.RangeSliderLowerLimit);
      }

    }
  }
}

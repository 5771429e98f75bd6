using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Views
{
    /// <summary>
    /// The sonar viewer pane that snapshots are taken of: one channel pane per displayed channel,
    /// one above the other. While a snapshot is drawn, the position readout of the viewer can be
    /// shown along its bottom edge.
    /// </summary>
    public sealed class SonarViewerView : UserControl
    {
        private readonly DockPanel _layout = new DockPanel();
        private readonly UniformGrid _panes = new UniformGrid { Columns = 1 };
        private readonly Dictionary<global::SonarChannelViewModel, DepthProfileChart> _charts = new Dictionary<global::SonarChannelViewModel, DepthProfileChart>();
        private SonarViewerViewModel _viewModel;
        private PositionSummaryView _dataPanel;

        public SonarViewerView()
        {
            Content = _layout;
            _layout.Children.Add(_panes);
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.DisplayedChannelViewModels.CollectionChanged -= OnDisplayedChannelsChanged;
            }
            _charts.Clear();
            _viewModel = e.NewValue as SonarViewerViewModel;
            if (_viewModel != null)
            {
                _viewModel.SetSnapshotPanel(this);
                _viewModel.DisplayedChannelViewModels.CollectionChanged += OnDisplayedChannelsChanged;
            }
            ShowChannels();
        }

        private void OnDisplayedChannelsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowChannels();
        }

        /// <summary>
        /// Lays the panes out in the order of the displayed channels. A channel keeps its pane when
        /// it is hidden and shown again, since the pane is the channel's visual.
        /// </summary>
        private void ShowChannels()
        {
            _panes.Children.Clear();
            if (_viewModel == null)
            {
                return;
            }
            foreach (var channel in _viewModel.DisplayedChannelViewModels)
            {
                DepthProfileChart chart;
                if (!_charts.TryGetValue(channel, out chart))
                {
                    // Setting the channel as the pane's data context hands the pane to the channel.
                    chart = new DepthProfileChart { DataContext = channel };
                    _charts[channel] = chart;
                }
                _panes.Children.Add(chart);
            }
        }

        public void ShowAdditionalElements(SonarViewerViewModel viewModel, bool showDataPanel)
        {
            if (!showDataPanel)
            {
                return;
            }
            _dataPanel = new PositionSummaryView(viewModel);
            DockPanel.SetDock(_dataPanel, Dock.Bottom);
            // Docked panels must come before the filling child, so the readout goes first.
            _layout.Children.Insert(0, _dataPanel);
        }

        public void HideAdditionalElements()
        {
            if (_dataPanel != null)
            {
                _layout.Children.Remove(_dataPanel);
                _dataPanel = null;
            }
        }
    }
}

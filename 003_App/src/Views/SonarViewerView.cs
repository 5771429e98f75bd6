using System.Windows.Controls;

namespace Views
{
    /// <summary>
    /// The sonar viewer pane that snapshots are taken of. While a snapshot is drawn, the position
    /// readout of the viewer can be shown along its bottom edge.
    /// </summary>
    public sealed class SonarViewerView : UserControl
    {
        private readonly DockPanel _layout = new DockPanel();
        private PositionSummaryView _dataPanel;

        public SonarViewerView()
        {
            Content = _layout;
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

/*
 * Creates one child visual per bin of a BinsViewModel taken from the DataContext and exposes them
 * to WPF through VisualChildrenCount and GetVisualChild. The whole set is rebuilt when the context
 * changes or when the view model raises a property change whose name matches a resource string.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Views
{
    public sealed class BinDrawingHost : FrameworkElement
    {
        private VisualCollection _visuals;
        private BinsViewModel _viewModel;

        public BinDrawingHost()
        {
            // Creating the collection with this element as parent makes every visual added to it a
            // visual child of the host.
            _visuals = new VisualCollection(this);
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = DataContext as BinsViewModel;
            if (_viewModel != null)
            {
                // Each new view model gets its own handler, and only the property name matching
                // the resource string triggers a rebuild.
                _viewModel.PropertyChanged += (s, args) =>
                {
                    if (args.PropertyName == ResourceStrings.Get(-904156061))
                    {
                        RebuildVisuals();
                    }
                };
                RebuildVisuals();
            }
        }

        private void RebuildVisuals()
        {
            // Clearing first means a null or non-BinsViewModel context leaves the host with no
            // children.
            _visuals.Clear();
            if (_viewModel != null)
            {
                foreach (SonarBin bin in _viewModel.Bins)
                {
                    _visuals.Add(new BinVisual(bin, _viewModel));
                }
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (BinRenderer renderer in _visuals)
            {
                renderer.Render(this);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // WPF asks for indexes in the range 0 to VisualChildrenCount minus one, and any other
            // index throws.
            if (index < 0 || index >= _visuals.Count)
            {
                throw new ArgumentOutOfRangeException(ResourceStrings.Get(-904156034));
            }
            return _visuals[index];
        }
    }
}

/*
 * Draws a set of bins as child visuals of a framework element. When the data context becomes a
 * BinSource, the element subscribes to that source's property changes and builds one BinVisual per
 * bin. It renders by asking each child to draw against the element. The VisualCollection is the
 * one store read by rendering and by the visual-tree overrides.
 */
using System.Windows;
using System.Windows.Media;

namespace App.Commands
{
    public sealed class BinsView : FrameworkElement
    {
        private VisualCollection visuals;
        private BinSource source;

        public BinsView()
        {
            visuals = new VisualCollection(this);
            // A data context that is not a BinSource sets source to null, and no rebuild runs
            // here.
            DataContextChanged += (sender, e) =>
            {
                source = DataContext as BinSource;
                if (source != null)
                {
                    source.PropertyChanged += OnSourcePropertyChanged;
                    RebuildVisuals();
                }
            };
        }

        private void OnSourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ResourceStrings.Lookup(1109253492))
            {
                RebuildVisuals();
            }
        }

        private void RebuildVisuals()
        {
            // Clearing first keeps the children one-to-one with the current bins, and each
            // BinVisual is also handed the source.
            visuals.Clear();
            if (source != null)
            {
                foreach (Bin item in source.Bins)
                {
                    visuals.Add(new BinVisual(item, source));
                }
            }
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (IBinRenderer drawingVisual in visuals)
            {
                drawingVisual.__n454380c71b2a05198d422934(this);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Keeps the visual tree from reading outside the children list.
            if (index < 0 || index >= visuals.Count)
                throw new System.ArgumentOutOfRangeException(ResourceStrings.Lookup(1109253503));
            return visuals[index];
        }
    }
}

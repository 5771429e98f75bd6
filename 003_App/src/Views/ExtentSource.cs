using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The map layer of a mosaic's segments: one selectable asset per segment view model, kept in
    /// step with the mosaic's segment list, and the mosaic's extent.
    /// </summary>
    public sealed class ExtentSource : VisualAssetLayerBase
    {
        private readonly SidescanMosaicViewModel _viewModel;
        private readonly Dictionary<MosaicSegmentViewModel, SegmentViewModelAdapter> _assets = new Dictionary<MosaicSegmentViewModel, SegmentViewModelAdapter>();

        public ExtentSource(SidescanMosaicViewModel viewModel)
        {
            _viewModel = viewModel;
            foreach (var segment in viewModel.SegmentViewModels)
            {
                Add(segment);
            }
            viewModel.SegmentViewModels.CollectionChanged += SegmentViewModels_CollectionChanged;
        }

        public override GeographicExtent Extent => _viewModel.Extent;

        /// <summary>
        /// Null for a segment this layer does not hold.
        /// </summary>
        public SelectableItem GetAssetByTrackedComponentId(MosaicSegmentViewModel segment)
        {
            SegmentViewModelAdapter asset;
            return segment != null && _assets.TryGetValue(segment, out asset) ? asset : null;
        }

        private void SegmentViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (MosaicSegmentViewModel segment in e.OldItems)
                {
                    Remove(segment);
                }
            }
            if (e.NewItems != null)
            {
                foreach (MosaicSegmentViewModel segment in e.NewItems)
                {
                    Add(segment);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var segment in _assets.Keys.Where(s => !_viewModel.SegmentViewModels.Contains(s)).ToList())
                {
                    Remove(segment);
                }
            }
        }

        private void Add(MosaicSegmentViewModel segment)
        {
            var asset = new SegmentViewModelAdapter(segment);
            _assets[segment] = asset;
            AddVisualAsset(asset);
        }

        private void Remove(MosaicSegmentViewModel segment)
        {
            SegmentViewModelAdapter asset;
            if (_assets.TryGetValue(segment, out asset))
            {
                _assets.Remove(segment);
                RemoveVisual(asset);
            }
        }
    }
}

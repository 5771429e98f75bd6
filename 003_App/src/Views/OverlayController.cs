using System.Collections.Generic;
using System.Linq;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Puts the drawn mosaic on a map's layers while it is shown, and gives the segments' assets
    /// that an export draws.
    /// </summary>
    public sealed class OverlayController
    {
        private readonly AssetCollectionSet _layers;
        private readonly SidescanMosaicViewModel _viewModel;
        private readonly SidescanMosaicLayer2 _layer;
        private readonly int _zOrder;
        private bool _shown;

        public OverlayController(AssetCollectionSet layers, SidescanMosaicViewModel viewModel, int zOrder, bool show)
        {
            _layers = layers;
            _viewModel = viewModel;
            _zOrder = zOrder;
            _layer = new SidescanMosaicLayer2(viewModel);
            SetVisibility(show);
        }

        public void SetVisibility(bool show)
        {
            if (show && !_shown)
            {
                _layers.Add(_zOrder, _layer);
            }
            else if (!show && _shown)
            {
                _layers.Remove(_layer);
            }
            _shown = show;
        }

        /// <summary>
        /// The drawable assets of the visible segments, for a renderer that draws them off the map.
        /// </summary>
        public List<SegmentViewModelAdapter> GetNativeBufferSize()
        {
            return _viewModel.SegmentViewModels.Where(s => s.Visible).Select(s => new SegmentViewModelAdapter(s)).ToList();
        }
    }
}

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// Puts the drawn mosaic on a map's layers while it is shown, and gives the renderer that draws
    /// it into images for export.
    /// </summary>
    public sealed class OverlayController
    {
        private readonly AssetCollectionSet _layers;
        private readonly SidescanMosaicViewModel _viewModel;
        private readonly SidescanMosaicLayer2 _layer;
        private readonly int _zOrder;
        private bool _shown;
        private IExtentRenderer _renderer;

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
        /// Made on first use and kept, so every export draws through the same device buffers.
        /// </summary>
        public IExtentRenderer GetNativeBufferSize()
        {
            return _renderer ?? (_renderer = new MosaicTileRenderer(_viewModel));
        }
    }
}

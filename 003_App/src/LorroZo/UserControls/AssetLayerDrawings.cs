using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.UserControls.GeoPlotter.DrawingVisuals;

namespace LorroZo.UserControls
{
    /// <summary>
    /// The drawings of one asset layer: one drawing per item of the layer's VisualAssets, made when
    /// the item comes and dropped when it goes, and drawn again when the item or the layer reports
    /// a change. Items of a kind that has no drawing are left out.
    /// </summary>
    public sealed class AssetLayerDrawings : ViewModelBase2, IVisualProvider
    {
        private readonly VisualAssetLayerBase _layer;
        private readonly Dictionary<SelectableItem, DrawingVisualComponentAsset> _drawings = new Dictionary<SelectableItem, DrawingVisualComponentAsset>();
        private readonly List<IVisualComponent> _components = new List<IVisualComponent>();

        public AssetLayerDrawings(VisualAssetLayerBase layer)
        {
            _layer = layer;
            _layer.VisualAssetCollectionChanged += OnLayerAssetsChanged;
            _layer.VisualAssetCollectionAssetChanged += OnLayerAssetChanged;
            GenerateVisualComponents();
        }

        /// <summary>
        /// Lets go of the layer, which may outlive this map.
        /// </summary>
        public void Detach()
        {
            _layer.VisualAssetCollectionChanged -= OnLayerAssetsChanged;
            _layer.VisualAssetCollectionAssetChanged -= OnLayerAssetChanged;
            foreach (var item in _drawings.Keys)
                item.VisualAssetChanged -= OnItemChanged;
            _drawings.Clear();
            _components.Clear();
        }

        /// <summary>
        /// The drawing of each kind of map item; null for a kind that is not drawn.
        /// </summary>
        public static DrawingVisualComponentAsset CreateDrawing(SelectableItem item)
        {
            if (item is VisualAssetWaypoint)
                return new WaypointVisual((VisualAssetWaypoint)item);
            if (item is BackgroundImageLayerViewModel)
                return new BackgroundLayerVisual((BackgroundImageLayerViewModel)item);
            if (item is VisualAssetBackgroundImage)
                return new GeoImageVisual((VisualAssetBackgroundImage)item);
            if (item is TrackPointMenuItem)
                return new TrackMarkerVisual((TrackPointMenuItem)item);
            if (item is SpotDepthMapItem)
                return new WaypointDrawingVisual((SpotDepthMapItem)item);
            if (item is SegmentViewModelAdapter)
                return new PolygonOverlayVisual((SegmentViewModelAdapter)item);
            if (item is PolyLineNodeViewModel)
                return new NodeHighlightVisual((PolyLineNodeViewModel)item);
            if (item is ImageExportContext)
                return new ImageMapLayerVisual((ImageExportContext)item, ((ImageExportContext)item).ForImageExport);
            if (item is RasterMapLayerExportContext)
                return new RasterMapLayerVisual((RasterMapLayerExportContext)item);
            if (item is SonarOverlayItem)
                return new TrackPointHeatmapVisual((SonarOverlayItem)item);
            if (item is PolyLineAsset2)
                return new PolyLineNodeVisual((PolyLineAsset2)item);
            if (item is EditingPointViewModel)
                return new EditingPointVisual((EditingPointViewModel)item);
            if (item is ComponentViewModel)
                return new VectorComponentVisual((ComponentViewModel)item);
            if (item is VisualAssetTrackAsset)
                return new TrackLineVisual((VisualAssetTrackAsset)item);
            if (item is VisualAssetProjectAsset)
                return new ProjectExtentVisual((VisualAssetProjectAsset)item);
            if (item is MapNode)
                return new MapDrawingVisual((MapNode)item);
            if (item is App.Commands.ItemModel)
                return new UserMapPathVisual((App.Commands.ItemModel)item);
            if (item is MapDocument)
                return new MapAreaVisual((MapDocument)item);
            return null;
        }

        /// <summary>
        /// Keeps the drawings of the items still in the layer, makes those of new items, in the
        /// layer's order.
        /// </summary>
        public void GenerateVisualComponents()
        {
            var removed = new List<IVisualComponent>(_components);
            var items = _layer.VisualAssets.ToList();
            foreach (var gone in _drawings.Keys.Except(items).ToList())
            {
                gone.VisualAssetChanged -= OnItemChanged;
                _drawings.Remove(gone);
            }
            _components.Clear();
            foreach (var item in items)
            {
                DrawingVisualComponentAsset drawing;
                if (!_drawings.TryGetValue(item, out drawing))
                {
                    drawing = CreateDrawing(item);
                    if (drawing == null)
                        continue;
                    _drawings.Add(item, drawing);
                    item.VisualAssetChanged += OnItemChanged;
                }
                _components.Add(drawing);
            }
            VisualComponentsChangedEvent?.Invoke(this, new AssetsChangedEventArgs(_components.Except(removed).ToList(), removed.Except(_components).ToList()));
        }

        private void OnLayerAssetsChanged(VisualAssetLayerBase layer, NotifyCollectionChangedEventArgs e)
        {
            GenerateVisualComponents();
        }

        /// <summary>
        /// A layer names the changed item, or none when all its items are to be drawn again.
        /// </summary>
        private void OnLayerAssetChanged(VisualAssetLayerBase layer, SelectableItem item)
        {
            if (item == null)
                VisualComponentItemChangedEvent?.Invoke(this, new AssetListEventArgs(_components));
            else
                OnItemChanged(item);
        }

        private void OnItemChanged(SelectableItem item)
        {
            DrawingVisualComponentAsset drawing;
            if (_drawings.TryGetValue(item, out drawing))
                VisualComponentItemChangedEvent?.Invoke(this, new AssetListEventArgs(drawing));
        }

        public int VisualComponentCount => _components.Count;

        public IVisualComponent GetVisualComponent(int index)
        {
            return _components[index];
        }

        public bool ExtentProvider => _layer.ExtentProvider;

        public GeographicExtent Extent => _layer.Extent;

        public VisualComponentItemChangedEvent VisualComponentItemChangedEvent { get; set; }

        public VisualComponentsChangedEvent VisualComponentsChangedEvent { get; set; }
    }
}

using System;
using LorroZo.UserControls;
using Views;

namespace App.Commands
{
    /// <summary>
    /// Draws the path of a user map's item with the Draw tool: a click adds a point where it is
    /// released, and a drag adds a point each time the pointer has gone 20 pixels from the last one;
    /// between points the path follows the pointer.
    /// </summary>
    public sealed class PathEditor : IDisposable
    {
        private const double DragStepPixels = 20;
        private readonly GeoPlotterVisualProvider _map;
        private GpsDepthPath _path;
        private ItemModel _item;
        private bool _dragging;

        public PathEditor(GpsDepthPath path, ItemModel item, AssetCollectionSet lineAssets, GeoPlotterVisualProvider map, AssetSelectionManager selectionManager)
        {
            _map = map;
            Refresh(path, item);
        }

        /// <summary>
        /// Goes on with another item's path.
        /// </summary>
        public void Refresh(GpsDepthPath path, ItemModel item)
        {
            if (_item != null && _item != item)
                _item.DrawTo = null;
            _path = path;
            _item = item;
            _dragging = false;
        }

        public void DrawMouseDown()
        {
            _dragging = true;
        }

        public void MouseHandlerDrag(double longitude, double latitude)
        {
            var last = _path.Path.Count > 0 ? _path.Path[_path.Path.Count - 1] : null;
            if (_dragging && last != null && _map.RenderExtent != null && _map.RenderSize.Width > 0)
            {
                double degreesPerPixel = _map.RenderExtent.Width / _map.RenderSize.Width;
                double dx = (longitude - last.GetLongitude()) / degreesPerPixel, dy = (latitude - last.GetLatitude()) / degreesPerPixel;
                if (Math.Sqrt(dx * dx + dy * dy) > DragStepPixels)
                {
                    AddPoint(longitude, latitude);
                    return;
                }
            }
            _item.DrawTo = new System.Windows.Point(longitude, latitude);
        }

        public void MouseHandlerDrawClick(double longitude, double latitude)
        {
            _dragging = false;
            AddPoint(longitude, latitude);
        }

        private void AddPoint(double longitude, double latitude)
        {
            int order = _path.Path.Count == 0 ? 0 : _path.Path[_path.Path.Count - 1].GetOrder() + 1;
            _path.AddPoint(new CoordinateRecord(latitude, longitude, order));
            _item.DrawTo = null;
            _item.PathChanged();
        }

        public void Dispose()
        {
            _item.DrawTo = null;
            _dragging = false;
        }
    }
}

using System.Windows;

namespace LorroZo.UserControls.GeoPlotter.DrawingVisuals
{
    /// <summary>
    /// A map drawing that stands for one selectable item: hover, selection and drag go to the item,
    /// whose State the drawing shows.
    /// </summary>
    public abstract class DrawingVisualComponentAsset : IVisualComponent
    {
        /// <summary>
        /// What the drawing stands for on the surface: an overlay is tracked by it, and right-clicking
        /// a point cloud leaves the selection as it is.
        /// </summary>
        public enum ComponentType
        {
            Normal, Overlay, PointCloud
        }

        private readonly SelectableItem _asset;

        protected DrawingVisualComponentAsset(SelectableItem asset)
        {
            _asset = asset;
        }

        public SelectableItem GetModel()
        {
            return _asset;
        }

        public virtual ComponentType GetComponentType()
        {
            return ComponentType.Normal;
        }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Whether the surface's hit test tries this drawing itself.
        /// </summary>
        public bool IsCheckable()
        {
            return Visible && _asset.CanMouseOver;
        }

        public void Visibility(bool visible)
        {
            Visible = visible;
        }

        /// <summary>
        /// Set for a drawing that is to follow every change of the view, such as a layer of tiles.
        /// </summary>
        public bool KeepInSyncWithView { get; private set; }

        public void SetKeepInSyncWithView(bool keep)
        {
            KeepInSyncWithView = keep;
        }

        public void SetSelectable(bool selectable)
        {
            _asset.CanSelect = selectable;
        }

        public void SetMovable(bool movable)
        {
            _asset.CanDrag = movable;
        }

        public virtual SelectableItem.SelectedState State
        {
            get { return _asset.State; }
            set { _asset.State = value; }
        }

        /// <summary>
        /// Subclasses hit-test the position (longitude X, latitude Y) first and call this only on a
        /// hit. A hovered item shows MouseOver unless it is selected or dragged.
        /// </summary>
        public virtual SelectableItem MouseOver(Point position)
        {
            if (!Visible || !_asset.CanMouseOver)
                return null;
            if (State == SelectableItem.SelectedState.Normal)
                State = SelectableItem.SelectedState.MouseOver;
            return _asset;
        }

        public virtual void MouseLeave()
        {
            if (State == SelectableItem.SelectedState.MouseOver)
                State = SelectableItem.SelectedState.Normal;
        }

        public virtual void DragStart()
        {
            State = SelectableItem.SelectedState.Dragging;
        }

        /// <summary>
        /// The offset is geographic (longitude X, latitude Y) from where the drag began.
        /// </summary>
        public virtual void Dragging(Point offset)
        {
        }

        public virtual void DragEnd()
        {
            State = _asset.CanSelect ? SelectableItem.SelectedState.Selected : SelectableItem.SelectedState.Normal;
        }
    }
}

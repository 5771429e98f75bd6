using System.Windows;
using Views;

namespace App.Commands
{
    /// <summary>
    /// One path of a user map's group on the map: selectable, drawn in its group's style, and the
    /// path the path editor adds points to while it is edited.
    /// </summary>
    public sealed class ItemModel : SelectableItem
    {
        private Point? _drawTo;

        public ItemModel(MapGroup group, GpsDepthPath path)
        {
            Group = group;
            editing_path = path;
            CanMouseOver = true;
            CanSelect = true;
            CanMultiSelect = true;
        }

        public MapGroup Group { get; }

        public GpsDepthPath editing_path { get; private set; }

        /// <summary>
        /// Where the next point of the path would go (longitude X, latitude Y) while it is drawn,
        /// or null.
        /// </summary>
        public Point? DrawTo
        {
            get { return _drawTo; }
            set { _drawTo = value; VisualAssetChanged?.Invoke(this); }
        }

        public int PointCount => editing_path.Path.Count;

        /// <summary>
        /// After a change of the path: drawn again, the group's extent renewed and the map stored.
        /// </summary>
        public void PathChanged()
        {
            OnPropertyChanged(nameof(PointCount));
            VisualAssetChanged?.Invoke(this);
            Group.ItemChanged();
        }
    }
}

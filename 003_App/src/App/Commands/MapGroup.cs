using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels;
using Views;

namespace App.Commands
{
    /// <summary>
    /// One group of a user map on its editor: the map layer of the group's paths (one ItemModel a
    /// path), on the map's line layers while the group is visible. An editable group takes new
    /// paths; every change of a path stores the map's groups.
    /// </summary>
    public sealed class MapGroup : VisualAssetLayerBase
    {
        private readonly MapPath _model;
        private readonly MapViewModel _map;
        private ItemModel _selectedItem;
        private bool _visible;

        private MapGroup(MapPath model, MapViewModel map)
        {
            _model = model;
            _map = map;
            foreach (var path in Paths(model))
                AddVisualAsset(new ItemModel(this, path));
            NewItemCommand = new RelayCommand(o => NewItem(), o => IsEditable);
        }

        public static MapGroup Create(MapPath model, MapViewModel map)
        {
            return new MapGroup(model, map);
        }

        private static IEnumerable<GpsDepthPath> Paths(MapPath model)
        {
            if (model is SurveyTrack)
                return ((SurveyTrack)model).Items.Select(area => area.GetOwner());
            if (model is LayerGroup)
                return ((LayerGroup)model).Items;
            return Enumerable.Empty<GpsDepthPath>();
        }

        public MapPath Model => _model;

        public string Name => _model.Name;

        public bool IsEditable => _model.IsEditable;

        /// <summary>
        /// The paths of an area group are outlines.
        /// </summary>
        public bool IsArea => _model is SurveyTrack;

        public override GeographicExtent Extent => _model.Extent;

        public ItemModel SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged(nameof(SelectedItem)); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { SetVisible(value); }
        }

        /// <summary>
        /// Shows the group's paths on the map at the group's drawing order, or takes them off.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (visible == _visible)
                return;
            _visible = visible;
            if (visible)
                _map.visual_layer_visual_line_assets.Add(_model.Order, this);
            else
                _map.visual_layer_visual_line_assets.Remove(this);
            OnPropertyChanged(nameof(Visible));
        }

        /// <summary>
        /// The group's item that the map asset is, or null.
        /// </summary>
        public ItemModel GetGroupItem(SelectableItem asset)
        {
            return VisualAssets.OfType<ItemModel>().FirstOrDefault(item => ReferenceEquals(item, asset));
        }

        public IList<object> GetTreeItems()
        {
            return VisualAssets.Cast<object>().ToList();
        }

        public ICommand NewItemCommand { get; }

        /// <summary>
        /// An empty path of the group's type, shown and edited with the Draw tool.
        /// </summary>
        private void NewItem()
        {
            var path = new GpsDepthPath(new List<CoordinateRecord>()) { PathType = _model.Type };
            _model.HandleItem(path);
            var item = new ItemModel(this, path);
            AddVisualAsset(item);
            SetVisible(true);
            _map.SetEditingComponent(item, this);
            _map.VisualProvider.VisualPlotterMouseMode = eVisualPlotterMouseMode.Draw;
        }

        /// <summary>
        /// A path of the group changed: its extent is worked out again and the map's groups stored.
        /// </summary>
        internal void ItemChanged()
        {
            (_model as LayerGroup)?.UpdateExtent();
            (_model as SurveyTrack)?.UpdateExtent();
            OnPropertyChanged(nameof(Extent));
            new MapRepository(WorkspaceManager.Instance.DB).UpdateGroups(_map.Model);
        }
    }
}

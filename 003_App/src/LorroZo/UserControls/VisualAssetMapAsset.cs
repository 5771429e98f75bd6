/*
 * Wraps one UserMap as a selectable map item. Any property change on the map is passed on as
 * VisualAssetChanged, multi-selection is decided from one corner of the map's extent, and the
 * context menu's commands open the map editor, rebuild the downsampled image or remove the map,
 * all for this one map. The constructor sets Map before subscribing, because the subscription is
 * made on Map.
 */
using LorroZo.Models;
using LorroZo.ViewModels;
using App.Commands;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.UserControls
{
    /// <summary>
    /// Represents one map rendered
    /// </summary>
    public class VisualAssetMapAsset : SelectableItem
    {
        private LorroZo.Models.UserMap _map;
        /// <summary>
        /// Held in a field so the listener lives as long as this asset, since the weak event
        /// manager does not keep it alive on its own.
        /// </summary>
        private readonly WeakEventListener<System.EventArgs> _onChanged;
        private bool _render_details;

        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="map"></param>
        /// <param name="render_details"></param>
        public VisualAssetMapAsset(UserMap map, bool render_details)
        {
            Map = map;
            RenderDetails = render_details;
            _onChanged = new WeakEventListener<System.EventArgs>((o, args) =>
            {
                // Raised with this asset as sender, not the map, so subscribers can redraw this
                // item.
                if (VisualAssetChanged != null)
                    VisualAssetChanged(this);
            });

            // An empty property name subscribes to every property change on the map, not a single
            // property.
            PropertyChangedEventManager.AddListener(Map, _onChanged, string.Empty);

            CanMouseOver = true;
            CanSelect = true;
            // Maps can be selected and hovered but not dragged, unlike waypoints.
            CanDrag = false;
            CanMultiSelect = true;
        }

        /// <summary>
        /// Get/Set the assigned map
        /// </summary>
        public UserMap Map { get { return _map; } internal set { _map = value; } }

        /// <summary>
        /// Get/Set whether to render extra details
        /// </summary>
        public bool RenderDetails {  get { return _render_details; } set { _render_details = value; } }

        /// <summary>
        /// Determine whether this asset lies within a multiselect.
        /// </summary>
        /// <param name="extent"></param>
        /// <returns></returns>
        public override bool MultiSelect(GeographicExtent extent)
        {
            // Only the corner at maximum latitude and minimum longitude is tested. A map whose
            // top-left corner lies outside the extent is not selected, even if the rest of it is
            // inside.
            if (extent != null && Map != null && Map.Extent != null && extent.Contains(Map.Extent.MaxLatitude, Map.Extent.MinLongitude))
                return true;

            return false;
        }

        /// <summary>
        /// Handle Edit modal
        /// </summary>
        public override void Edit()
        {
            // Opens the editor by replacing the main host's active view model, not as a separate
            // window.
            global::Views.MainViewHost.Instance.ActiveViewModel = ApplicationShell.CreateMapEditor(Map, true);
        }

        /// <summary>
        /// Provide menu items
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<object> ProvideMenuItems()
        {
            List<object> result = new List<object>();

            result.Add(new MenuItem
            {
                Header = "Edit...",
                Command = new RelayCommand(o => this.Edit()),
                Icon = new Image { Source = new BitmapImage(new System.Uri("pack://application:,,,/LorroZo;component/Images/preferences.png")), Height = 16, Width = 16 }
            });

            // Wraps the map in a one-item list because the workspace operations take a list of
            // maps.
            result.Add(new MenuItem
            {
                Header = "Recreate Downsampled Image...",
                Command = new RelayCommand(o => WorkspaceManager.Instance.CreateDownsampledImage(new List<UserMap> { Map }, true)),
                Icon = new Image { Source = new BitmapImage(new System.Uri("pack://application:,,,/LorroZo;component/Images/web-image.png")), Height = 16, Width = 16 }
            });

            result.Add(new Separator());

            result.Add(new MenuItem
            {
                Header = "Remove from workspace...",
                Command = new RelayCommand(o => WorkspaceManager.Instance.DeleteAssets(new List<UserMap> { Map }, true)),
                Icon = new Image { Source = new BitmapImage(new System.Uri("pack://application:,,,/LorroZo;component/Images/document-delete-2.png")), Height = 16, Width = 16 }
            });

            return result;
        }

        private void ShowProperties(object parameter)
        {
            ModelFieldEditor.ShowMapProperties(Map, null);
        }
    }
}

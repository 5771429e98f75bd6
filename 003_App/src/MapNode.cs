/*
 * Selectable map item that wraps a UserMap for the map view. It relays every property change on
 * the map as its own VisualAssetChanged, so redraws follow edits to the map. It also decides
 * multi-select membership from the map's extent and supplies an Open/Save/Delete context menu
 * whose commands act on the wrapped map.
 */
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Views;

public sealed class MapNode : SelectableItem
{
    private UserMap usermap;
    private readonly WeakEventListener<EventArgs> map1event;
    private bool renderdetails;

    public MapNode(UserMap map, bool renderdetails)
    {
        Map = map;
        RenderDetails = renderdetails;
        map1event = new WeakEventListener<EventArgs>(Map_VisualAssetChanged);
        // PropertyChangedEventManager is a weak event manager, so the map does not keep this node
        // alive, and the empty property name matches every property change.
        System.ComponentModel.PropertyChangedEventManager.AddListener(Map, map1event, string.Empty);
        CanMouseOver = true;
        CanSelect = true;
        CanDrag = false;
        CanMultiSelect = true;
    }

    public UserMap Map
    {
        get { return usermap; }
        internal set { usermap = value; }
    }

    public bool RenderDetails
    {
        get { return renderdetails; }
        set { renderdetails = value; }
    }

    private void Map_VisualAssetChanged(object sender, EventArgs e)
    {
        if (VisualAssetChanged != null)
        {
            VisualAssetChanged(this);
        }
    }

    /// <summary>
    /// Tests only the corner at MaxLatitude and MinLongitude. A map whose corner lies inside the
    /// drag box is selected even if the rest sticks out, and one that overlaps the box without that
    /// corner is not.
    /// </summary>
    public override bool MultiSelect(GeographicExtent extent)
    {
        if (extent != null && Map != null && Map.Extent != null && extent.Contains(Map.Extent.MaxLatitude, Map.Extent.MinLongitude))
        {
            return true;
        }
        return false;
    }

    public override void Edit()
    {
        // Passing true to FindViewModel lets it supply a view model for the map, which then
        // becomes the active one.
        MainViewHost.Instance.ActiveViewModel = MainViewModel.FindViewModel(Map, true);
    }

    public override IEnumerable<object> ProvideMenuItems()
    {
        return new List<object>()
        {
            new MenuItem()
            {
                // Open runs Edit, Save goes through ItemActionCommand, and Delete removes the map
                // with the flag set to true.
                Header = "Open",
                Command = new RelayCommand(EditCommandExecuted),
                Icon = new Image() { Source = new BitmapImage(new System.Uri(@"Icons/bathy_highres_grid.png", System.UriKind.Relative)), Height = 16, Width = 16 }
            },
            new MenuItem()
            {
                Header = "Save",
                Command = new RelayCommand(SaveCommandExecuted),
                Icon = new Image() { Source = new BitmapImage(new System.Uri(@"Icons/save.png", System.UriKind.Relative)), Height = 16, Width = 16 }
            },
            new Separator(),
            new MenuItem()
            {
                Header = "Delete",
                Command = new RelayCommand(param => WorkspaceManager.Instance.DeleteAssets( new List<UserMap>() { Map }, true)),
                Icon = new Image(){ Source = new BitmapImage(new System.Uri(@"Icons/delete.png", System.UriKind.Relative)), Height = 16, Width = 16 }
            }
        };
    }

    private void EditCommandExecuted(object param)
    {
        Edit();
    }

    private void SaveCommandExecuted(object param)
    {
        // Saving goes through the shared item action with no extra parameter.
        ItemActionCommand.ExecuteForItem(Map, null);
    }
}

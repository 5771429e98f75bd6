using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels;

/// <summary>
/// The project's defined map area as an asset on the project map. It starts from the project's
/// DefinedMapRange; a new area is relayed as a change of this asset, so the map redraws it.
/// </summary>
public sealed class MapDocument : SelectableItem
{
    public readonly ProjectViewModel project;
    private GeographicExtent definedMapArea;

    public MapDocument(ProjectViewModel project)
    {
        this.project = project;
        definedMapArea = project.Model.DefinedMapRange;
    }

    public GeographicExtent DefinedMapArea
    {
        get { return definedMapArea; }
        set
        {
            definedMapArea = value;
            VisualAssetChanged?.Invoke(this);
        }
    }
}

/*
 * A layer whose extent is the project's defined map range, held by one MapDocument asset. A weak
 * listener on the project model copies DefinedMapRange into that document whenever the property
 * changes, so Extent follows the project.
 */
using System.ComponentModel;
using LorroZo.Models;
using LorroZo.ViewModels;

public sealed class ProjectMapAreaLayer : VisualAssetLayerBase
{
    private readonly WeakEventListener<PropertyChangedEventArgs> _propertyChangedListener;
    private readonly ProjectViewModel _projectViewModel;
    private readonly MapDocument _boundingBoxDefinedArea;
    public ProjectMapAreaLayer(ProjectViewModel projectViewModel)
    {
        _propertyChangedListener = new WeakEventListener<PropertyChangedEventArgs>(delegate(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Project.DefinedMapRange))
            {
                _boundingBoxDefinedArea.DefinedMapArea = (sender as Project).DefinedMapRange;
            }
        });
        // An empty name subscribes to all of the model's property changes, and the delegate
        // filters for DefinedMapRange.
        PropertyChangedEventManager.AddListener(projectViewModel.Model, _propertyChangedListener, string.Empty);
        _projectViewModel = projectViewModel;
        _boundingBoxDefinedArea = new MapDocument(projectViewModel);
        AddVisualAsset(_boundingBoxDefinedArea);
    }

    public override LorroZo.Core.Geo.Geometry.GeographicExtent Extent => _boundingBoxDefinedArea.DefinedMapArea;
}

using System.Collections.Generic;
using System.Linq;
using LorroZo.Models.ProjectLayers;
using GeoPoint = LorroZo.Core.Geo.Geometry.Point;

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// The project's spot depths. While inserting, a click on the map adds a spot depth there; the
    /// spot depths added in one editing session are kept until it is committed or cancelled.
    /// </summary>
    public class SpotDepthLayerViewModel : MapLayerComponentsViewModel<SpotDepthComponent>
    {
        private readonly Views.ProjectMapViewModel projectMapViewModel;
        private readonly List<SpotDepthComponent> insertedComponents = new List<SpotDepthComponent>();
        private bool isInserting;

        public SpotDepthLayerViewModel(SpotDepthsLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, Views.ProjectMapViewModel projectMapViewModel)
            : base(mapLayer, layerManager, displayManager, false)
        {
            this.projectMapViewModel = projectMapViewModel;
        }

        public Views.ProjectMapViewModel CompositeTrackViewModel => projectMapViewModel;

        public bool IsInserting
        {
            get => isInserting;
            set
            {
                if (isInserting == value)
                    return;
                isInserting = value;
                if (value)
                    MapLayerViewModelDisplayManager.VisualProvider.GeoPlotterVisualMouseDown += OnMapMouseDown;
                else
                    MapLayerViewModelDisplayManager.VisualProvider.GeoPlotterVisualMouseDown -= OnMapMouseDown;
                OnPropertyChanged(nameof(IsInserting));
            }
        }

        private void OnMapMouseDown(object sender, ViewportEventArgs e)
        {
            // A click on an existing item selects it; only a click on empty map adds a spot depth.
            if (e.tool != null)
                return;
            var component = new SpotDepthComponent(new GeoPoint(e.scale, e.rotation), new LineStyle2(VectorMapLayer.Attributes), 0f);
            insertedComponents.Add(component);
            AddComponents(new List<SpotDepthComponent> { component });
        }

        public void CommitEditingComponents()
        {
            CommitEditingComponent();
            if (insertedComponents.Any())
                CompositeTrackViewModel.ProjectViewModel.RegeneratePending = true;
            insertedComponents.Clear();
        }

        public void CancelEditing()
        {
            CancelEditingComponent();
            RemoveComponents(insertedComponents.ToList());
            insertedComponents.Clear();
        }
    }
}

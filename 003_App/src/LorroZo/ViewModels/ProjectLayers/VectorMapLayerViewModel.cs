using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroZo.Models.ProjectLayers;

namespace LorroZo.ViewModels.ProjectLayers
{
    /// <summary>
    /// A map layer made of vector components: the component list operations the layer list and the
    /// map call, and the change events the renderers follow.
    /// </summary>
    public abstract class VectorMapLayerViewModel : MapLayerViewModelBase
    {
        public event EventHandler<ComponentEventArgs> MapLayerComponentChanged;
        public event EventHandler<ItemListEventArgs> MapLayerComponentsChanged;
        public event EventHandler MapLayerComponentsCleared;

        protected VectorMapLayerViewModel(MapLayer mapLayer, MapLayerManager layerManager,
            MapLayerListController displayManager, bool isGenerated)
            : base(mapLayer, layerManager, displayManager, isGenerated)
        {
        }

        public abstract ObservableCollection<ComponentViewModel> ViewModelComponents { get; }

        public abstract bool IsEditingComponent { get; }

        /// <summary>
        /// True while the component being edited was made by AddEditingComponent.
        /// </summary>
        public abstract bool IsAddingComponent { get; }

        public abstract void EditComponentStyle();
        public abstract void CancelEditingComponent();
        public abstract void CommitEditingComponent();
        public abstract void AddEditingComponent();
        public abstract void EditComponent();
        public abstract bool CanEditComponent();
        public abstract void CopySelectedComponents();
        public abstract void CutSelectedComponents();
        public abstract void DeleteSelectedComponents();
        public abstract void AddComponents(IEnumerable<VectorMapLayerComponent> components);
        public abstract bool ComponentsSelected();
        public abstract bool CanDropComponents(VectorMapLayerComponent component);
        public abstract void DropComponents(IEnumerable<VectorMapLayerComponent> components);
        public abstract bool CanPasteComponents();
        public abstract void PasteComponents();
        public abstract void SelectAllComponents();

        /// <summary>
        /// Only a stored layer with a layer manager writes its changes to the database.
        /// </summary>
        protected bool IsLayerActive()
        {
            return layerHandler != null && HasId();
        }

        protected void SaveLayerDefinition()
        {
            SaveLayer();
            SaveAttributes();
        }

        protected void OnMapLayerComponentChanged(object sender, EventArgs e)
        {
            if (sender is ComponentViewModel component)
                RaiseComponentChanged(component);
        }

        protected void OnMapLayerComponentsChanged(ItemListEventArgs args)
        {
            MapLayerComponentsChanged?.Invoke(this, args);
        }

        protected void OnMapLayerComponentsCleared()
        {
            MapLayerComponentsCleared?.Invoke(this, EventArgs.Empty);
        }

        protected void AllMapLayerComponentsChanged()
        {
            foreach (var component in ViewModelComponents)
                RaiseComponentChanged(component);
        }

        private void RaiseComponentChanged(ComponentViewModel component)
        {
            MapLayerComponentChanged?.Invoke(this, new ComponentEventArgs(component));
        }
    }
}

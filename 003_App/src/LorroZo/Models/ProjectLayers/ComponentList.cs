using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.Models.ProjectLayers
{
    /// <summary>
    /// A vector layer that holds its components in a list. Subclasses follow changes through the
    /// On... hooks, which run after the list has changed.
    /// </summary>
    public abstract class ComponentList<T> : VectorLayerBase where T : VectorMapLayerComponent
    {
        private readonly List<T> items;

        protected ComponentList(LineStyle2 style, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<T> items, bool visible, float opacity)
            : base(style, name, type, generated, visible, opacity)
        {
            this.items = items == null ? new List<T>() : new List<T>(items);
        }

        protected ComponentList(IEnumerable<Tuple<string, string>> attributes, string name, MapLayer.eProjectMapLayerType type, bool generated, IEnumerable<T> items, bool visible, float opacity)
            : base(attributes, name, type, generated, visible, opacity)
        {
            this.items = items == null ? new List<T>() : new List<T>(items);
        }

        public List<T> GetItems()
        {
            return items;
        }

        public override IEnumerable<VectorMapLayerComponent> MapLayerComponents => items;

        /// <summary>The union of the components' extents; null while no component has one.</summary>
        public override GeographicExtent Extent
        {
            get
            {
                return items.Select(c => c.Component?.Extent).Where(e => e != null)
                    .Aggregate((GeographicExtent)null, (all, e) => all == null ? e.Clone() : all.Union(e));
            }
        }

        public void AddComponents(IEnumerable<T> components)
        {
            var added = components.ToList();
            items.AddRange(added);
            OnItemsAdded(added);
        }

        public void RemoveComponents(IEnumerable<T> components)
        {
            var removed = components.ToList();
            foreach (var component in removed)
                items.Remove(component);
            OnItemsRemoved(removed);
        }

        public void ClearComponents()
        {
            items.Clear();
            OnCleared();
        }

        public virtual void OnItemAdded(T item)
        {
        }

        public virtual void OnItemsAdded(IEnumerable<T> added)
        {
        }

        public virtual void OnItemRemoved(T item)
        {
        }

        public virtual void OnItemsRemoved(IEnumerable<T> removed)
        {
        }

        public virtual void OnCleared()
        {
        }
    }
}

/*
 * Holds a user map's path groups in two views: the Groups list, which every extent and path query
 * walks, and a by-type dictionary that routes incoming components to one default group per path
 * type. One constructor wraps groups that were already loaded and indexes them by type. The other
 * builds a fresh set of nine empty default groups, then feeds any given components through
 * AddComponent. Components reach a group one at a time through AddComponent or in bulk through
 * add_components_to_group. The list-returning properties read them back out by group class and
 * type.
 */
using LorroZo.Core;
using LorroZo.Core.Geo.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Views;
using ePathType = Views.GpsDepthPath.ePathType;

namespace LorroZo.Models
{
    public partial class UserMap : NamedRecord
    {
        /// <summary>
        /// Maps each path type to the single group that receives new components of that type. It
        /// may hold fewer entries than Groups.
        /// </summary>
        private Dictionary<ePathType, MapPath> _groupsByType;
        /// <summary>
        /// Every group of the map, including groups that share a type. Read it through Groups,
        /// which creates the list on demand.
        /// </summary>
        private List<MapPath> _groups;

        public UserMap(string name, IEnumerable<MapPath> groups, long id)
        {
            Name = name;
            Id = id;
            _groups = new List<MapPath>(groups);
            _groupsByType = new Dictionary<ePathType, MapPath>();
            // Editability is set from the type alone, so only custom paths and custom points can
            // be edited on a map loaded this way.
            foreach (var group in Groups)
            {
                // When several loaded groups share a type, the first one gets the lookup slot. The
                // others stay in Groups but never receive components through AddComponent.
                if (!_groupsByType.ContainsKey(group.Type))
                {
                    _groupsByType[group.Type] = group;
                }
                group.IsEditable = group.Type == ePathType.CustomPath ||
                                     group.Type == ePathType.CustomPoint;
            }
        }

        /// <summary>
        /// Id keeps its default here. The group list is created by the first Groups access inside
        /// CreateEmptyGroupsForEachComponentType.
        /// </summary>
        public UserMap(string name, IEnumerable<object> components = null)
        {
            Name = name;
            // The defaults must exist before the loop, because AddComponent indexes the dictionary
            // directly.
            CreateEmptyGroupsForEachComponentType();
            if (components != null)
            {
                foreach (var component in components)
                {
                    AddComponent(component);
                }
            }
        }

        /// <summary>
        /// Rebuilds the defaults if the dictionary is missing, so lookups never work on a null
        /// dictionary.
        /// </summary>
        private Dictionary<ePathType, MapPath> CurrentGroupsByType()
        {
            if (_groupsByType == null)
            {
                CreateEmptyGroupsForEachComponentType();
            }
            return _groupsByType;
        }

        /// <summary>
        /// Replaces the lookup with one fresh group per type and appends each group to Groups, so
        /// both views share the same instances. Area-like types get SurveyTrack groups with a fill
        /// opacity, and line and polygon layers get LayerGroup. Only CustomPath and CustomPoint are
        /// marked editable.
        /// </summary>
        private void CreateEmptyGroupsForEachComponentType()
        {
            _groupsByType = new Dictionary<ePathType, MapPath>();
            _groupsByType[ePathType.Hardness] = new SurveyTrack(Translation.Instance.Hardness, ePathType.Hardness, 70,
                new LineStyle2() { LineOpacity = 255, LineWidth = 0, DashLength = 0, FillOpacity = 15 }, null, 0L);
            _groupsByType[ePathType.Island] = new SurveyTrack(Translation.Instance.Island, ePathType.Island, 60,
                new LineStyle2() { LineOpacity = 255, LineWidth = 0, DashLength = 0, FillOpacity = 15 }, null, 0L);
            _groupsByType[ePathType.CustomPolygon] = new LayerGroup(Translation.Instance.Polygons, ePathType.CustomPolygon, 50,
                 new LineStyle2() { LineWidth = 1, DashLength = 0, MarkerSize = 15 }, null, 0L);
            _groupsByType[ePathType.PlotPolygon] = new LayerGroup(Translation.Instance.Polygons, ePathType.PlotPolygon, 50,
                 new LineStyle2() { LineWidth = 1, DashLength = 8, MarkerSize = 0 }, null, 0L);
            _groupsByType[ePathType.ProfilePath] = new LayerGroup(Translation.Instance.ProfilePaths, ePathType.ProfilePath, 40,
                 new LineStyle2() { LineWidth = 2, DashLength = 12, MarkerSize = 0 }, null, 0L);
            _groupsByType[ePathType.IslandOutline] = new SurveyTrack(Translation.Instance.IslandOutline, ePathType.IslandOutline, 80,
               new LineStyle2() { LineWidth = 1, DashLength = 0, FillOpacity = 15, LineOpacity = 255 }, null, 0L);
            _groupsByType[ePathType.Shoreline] = new SurveyTrack(Translation.Instance.Shoreline, ePathType.Shoreline, 30,
                new LineStyle2() { LineWidth = 1, DashLength = 0, FillOpacity = 24, LineOpacity = 255 }, null, 0L);
            _groupsByType[ePathType.CustomPath] = new LayerGroup(Translation.Instance.CustomPaths, ePathType.CustomPath, 20,
                new LineStyle2() { LineWidth = 1, DashLength = 0, MarkerSize = 0 }, null, 0L)
            { IsEditable = true };
            _groupsByType[ePathType.CustomPoint] = new SurveyTrack(Translation.Instance.CustomPoints, ePathType.CustomPoint, 20,
                new LineStyle2() { LineWidth = 1, DashLength = 0, FillOpacity = 15, LineOpacity = 255 }, null, 0L)
            { IsEditable = true };
            // Groups already in the list are kept, and the nine defaults are added after them.
            foreach (var kv in _groupsByType)
            {
                Groups.Add(kv.Value);
            }
        }

        /// <summary>
        /// The union of every non-null group extent, or null when no group has an extent.
        /// </summary>
        public GeographicExtent Extent
        {
            get
            {
                GeographicExtent extent = null;
                foreach (var group in Groups)
                {
                    if (extent == null && group.Extent != null)
                    {
                        // The first extent is cloned, so the result starts from its own object
                        // rather than from the group's.
                        extent = group.Extent.Clone();
                    }
                    else if (group.Extent != null)
                    {
                        extent = extent.Union(group.Extent);
                    }
                }
                return extent;
            }
        }

        /// <summary>
        /// Hands the whole list to the default group for the type. If no group is registered for
        /// that type, the components are dropped without error.
        /// </summary>
        public void add_components_to_group(List<object> components, ePathType type)
        {
            var defaultGroup = default_group_for_type(type);
            if (defaultGroup != null)
            {
                defaultGroup.HandleItems(components);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the type has no group, for example on a loaded map
        /// whose groups did not include that type.
        /// </summary>
        public MapPath default_group_for_type(ePathType type)
        {
            if (CurrentGroupsByType().ContainsKey(type))
            {
                return CurrentGroupsByType()[type];
            }
            return null;
        }

        public List<MapPath> Groups
        {
            get
            {
                if (_groups == null)
                {
                    _groups = new List<MapPath>();
                }
                return _groups;
            }
        }

        /// <summary>
        /// A GpsDepthPath is routed by its PathType and a RoutePath by GetPathType(); any other
        /// object is ignored. Unlike default_group_for_type, the dictionary indexer here throws
        /// KeyNotFoundException when the type has no group.
        /// </summary>
        public void AddComponent(object component)
        {
            if (component is GpsDepthPath)
            {
                CurrentGroupsByType()[(component as GpsDepthPath).PathType].HandleItem(component as GpsDepthPath);
            }
            else if (component is RoutePath)
            {
                CurrentGroupsByType()[(component as RoutePath).GetPathType()].HandleItem(component as RoutePath);
            }
        }

        /// <summary>
        /// Collects the owners of the items in Shoreline and Island SurveyTrack groups;
        /// IslandOutline groups are not included. The foreach casts each item to RoutePath, so an
        /// item of any other type throws InvalidCastException.
        /// </summary>
        public List<GpsDepthPath> ShorelinesAsPaths
        {
            get
            {
                List<GpsDepthPath> islands = new List<GpsDepthPath>();
                foreach (var group in Groups)
                {
                    if (group is SurveyTrack)
                    {
                        if (group.Type == ePathType.Shoreline || group.Type == ePathType.Island)
                        {
                            foreach (RoutePath area in (group as SurveyTrack).Items)
                            {
                                islands.Add(area.GetOwner());
                            }
                        }
                    }
                }
                return islands;
            }
        }

        /// <summary>
        /// Collects owners the same way as ShorelinesAsPaths, but only from Hardness SurveyTrack
        /// groups.
        /// </summary>
        public List<GpsDepthPath> HardnessAsPaths
        {
            get
            {
                List<GpsDepthPath> hardness = new List<GpsDepthPath>();
                foreach (var group in Groups)
                {
                    if (group is SurveyTrack && group.Type == ePathType.Hardness)
                    {
                        foreach (RoutePath area in (group as SurveyTrack).Items)
                        {
                            hardness.Add(area.GetOwner());
                        }
                    }
                }
                return hardness;
            }
        }

        /// <summary>
        /// Returns the items of every LayerGroup, whatever its type, each cast to GpsDepthPath.
        /// </summary>
        public List<GpsDepthPath> Paths
        {
            get
            {
                List<GpsDepthPath> paths = new List<GpsDepthPath>();
                foreach (var group in Groups)
                {
                    if (group is LayerGroup)
                    {
                        foreach (GpsDepthPath path in (group as LayerGroup).Items)
                        {
                            paths.Add(path);
                        }
                    }
                }
                return paths;
            }
        }

        /// <summary>
        /// Returns the items of every SurveyTrack group, including hardness, island, shoreline and
        /// custom point groups, as RoutePath objects without resolving their owners.
        /// </summary>
        public List<RoutePath> Polygons
        {
            get
            {
                List<RoutePath> polygons = new List<RoutePath>();
                foreach (var group in Groups)
                {
                    if (group is SurveyTrack)
                    {
                        foreach (RoutePath polygon in (group as SurveyTrack).Items)
                        {
                            polygons.Add(polygon);
                        }
                    }
                }
                return polygons;
            }
        }
    }
}

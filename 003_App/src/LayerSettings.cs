/*
 * Holds the settings for a map layer export: name, depth units taken from the stored setting,
 * colour scheme and layer type. Only Type raises change notification, so a view bound to the other
 * properties won't see later changes to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo;
using static LorroZo.Models.ProjectLayers.MapLayer;

public sealed class LayerSettings : ViewModelBase
{
    private eProjectMapLayerType type;

    public LayerSettings()
    {
        Name = "Export";
        DepthUnits = SettingsStore.DepthUnitsSetting;
        ColourScheme = eVectorColourScheme.RGB;
        Type = eProjectMapLayerType.Isobath;
        ExcludeTypes = new List<eProjectMapLayerType>();
    }

    /// <summary>
    /// ExcludeTypes becomes every enum value not in types, display names keep the given order, and
    /// Type takes the first entry; an empty list excludes every value and leaves Type as it was.
    /// </summary>
    public void SetAllowedTypes(List<eProjectMapLayerType> types)
    {
        var all = Enum.GetValues(typeof(eProjectMapLayerType)).Cast<eProjectMapLayerType>().ToList();
        AllowedTypesDisplayNames = types.Select(x => MapLayerTypeExtensions.GetDisplayName(x)).ToList();
        foreach (var t in types.Where(x => all.Contains(x)))
            all.Remove(t);
        ExcludeTypes = all;
        if (CollectionHelper.HasItems(types))
            Type = types[0];
    }

    public List<eProjectMapLayerType> ExcludeTypes { get; set; }

    public List<string> AllowedTypesDisplayNames { get; set; }

    public eProjectMapLayerType Type
    {
        get => type;
        set
        {
            type = value;
            OnPropertyChanged(nameof(Type));
        }
    }

    public eVectorColourScheme ColourScheme { get; set; }

    public eDepthUnitsSetting DepthUnits { get; set; }

    public string Name { get; set; }
}

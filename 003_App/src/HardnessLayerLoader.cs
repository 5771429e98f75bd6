using System;
using LorroZo.Models;

/// <summary>
/// Makes the hardness layer of a project layer's bottom type on each of the project's tracks that
/// carries readings of that type but has no layer for it yet; the track layers take the project
/// layer's settings.
/// </summary>
public sealed class HardnessLayerLoader
{
    private readonly Project project;
    private readonly HardnessLayer layer;

    public HardnessLayerLoader(Project project, HardnessLayer layer)
    {
        this.project = project;
        this.layer = layer;
    }

    public Action GenerateHardnessTracksForHardnessLayerBasedOnSelectedParameters()
    {
        return () =>
        {
            foreach (var track in project.ComponentTracks)
            {
                var source = track.hardness_manager;
                if (source.AvailableHardnessTypes.Contains(layer.bottom_type) && !source.HardnessLayers.ContainsKey(layer.bottom_type))
                    source.AddHardnessLayer(new HardnessLayerEntry(layer.hardness_settings, track, layer.bottom_type));
            }
        };
    }
}

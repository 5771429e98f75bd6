using System;
using System.Collections.Generic;
using LorroZo.Models;

/// <summary>
/// The hardness layer of one bottom type on one track: its values are the readings its track's
/// points store for that type, adjusted by the layer's settings.
/// </summary>
public sealed class HardnessLayerEntry : HardnessLayer
{
    private readonly GPSDepthTrack track;

    public HardnessLayerEntry(HardnessSettings settings, GPSDepthTrack track, eBottomType bottomType) : base(settings, bottomType)
    {
        this.track = track;
        RaiseChanged();
    }

    public override double GetHardness(DepthSample sample)
    {
        return AdjustValue(sample.GetStoredHardness(bottom_type), sample.GetAdjustedDepth(), true);
    }

    /// <summary>
    /// Works out the range of the adjusted readings before and after the value filter; points
    /// without a reading (-1) are skipped.
    /// </summary>
    protected override void RaiseChanged()
    {
        if (track == null)
            return;
        filterless_min_hardness = double.MaxValue;
        filterless_max_hardness = double.MinValue;
        foreach (var point in track.Track_points)
        {
            var value = AdjustValue(point.GetStoredHardness(bottom_type), point.GetAdjustedDepth(), false);
            if (value != -1)
            {
                filterless_min_hardness = Math.Min(filterless_min_hardness, value);
                filterless_max_hardness = Math.Max(filterless_max_hardness, value);
            }
        }
        min_hardness = ApplyValueFilter(filterless_min_hardness);
        max_hardness = ApplyValueFilter(filterless_max_hardness);
    }

    public override IEnumerator<HardnessCell> GetEnumerator()
    {
        foreach (var point in track.Track_points)
        {
            var cell = new HardnessCell(point.Latitude, point.Longitude, point.GetAdjustedDepth(), GetHardness(point));
            if (cell.HasValue())
                yield return cell;
        }
    }
}

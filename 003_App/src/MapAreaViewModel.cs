/*
 * Edits a rectangular map range as four nullable latitude and longitude bounds shown as formatted
 * text, and shows the area of that range. LoadExtent fills the bounds from an extent without
 * running anything else. Each accepted edit to a bound instead runs a HardnessGenerationCommand
 * with the new extent, once all four bounds are set and correctly ordered.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.ViewModels;

public sealed class MapAreaViewModel : ViewModelBase2
{
    readonly ProjectViewModel m_pvm;
    private double? minLat = null;
    private double? maxLat = null;
    private double? minLon = null;
    private double? maxLon = null;

    public MapAreaViewModel(ProjectViewModel pvm)
    {
        m_pvm = pvm;
        LoadExtent(m_pvm.Model.DefinedMapRange);
    }

    public void LoadExtent(LorroZo.Core.Geo.Geometry.GeographicExtent extent)
    {
        // A null extent clears all four bounds, so every text field shows empty and no area is
        // shown.
        minLat = extent?.MinLatitude;
        maxLat = extent?.MaxLatitude;
        minLon = extent?.MinLongitude;
        maxLon = extent?.MaxLongitude;

        OnPropertyChanged(nameof(MinLatitudeString));
        OnPropertyChanged(nameof(MaxLatitudeString));
        OnPropertyChanged(nameof(MinLongitudeString));
        OnPropertyChanged(nameof(MaxLongitudeString));
        OnPropertyChanged(nameof(MappedArea));
    }

    public string MappedArea
    {
        get
        {
            if (maxLat != null && minLat != null && maxLon != null && minLon != null)
            {
                // Both spans must be at least 1e-10, so a degenerate or inverted range shows an
                // empty area string instead of calling the area calculation.
                if ((maxLat - minLat) >= 0.0000000001
                   && (maxLon - minLon) >= 0.0000000001)
                {
                    return DepthUnitConverter.FormatArea(LorroZo.Core.Geo.Operations.PolygonOperations.Area(new LorroZo.Core.Geo.Geometry.GeographicExtent(minLon.Value, minLat.Value, maxLon.Value, maxLat.Value).ExtentAsPolygon));
                }
            }
            return string.Empty;
        }
    }

    void UpdateMappedArea()
    {
        if (minLat != null && maxLat != null
            && minLon != null && maxLon != null)
        {
            // Strict inequalities keep a zero-width or zero-height extent from being sent to the
            // command.
            if (minLat < maxLat && minLon < maxLon)
            {
                new HardnessGenerationCommand(m_pvm.Model, new GeographicExtent(minLon.Value, minLat.Value, maxLon.Value, maxLat.Value)).getExecute().Invoke();
            }
        }
    }

    public string MinLatitudeString
    {
        get => minLat == null ? string.Empty : CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, minLat.Value);
        set
        {
            var lat = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, value);
            // A value not strictly below the maximum is rejected, but the change notification
            // still fires, so the field redisplays the stored bound: with a maximum of 10, typing
            // 12 leaves the minimum as it was.
            if (maxLat == null || lat < maxLat)
            {
            minLat = lat;
            UpdateMappedArea();
            }
            OnPropertyChanged(nameof(MinLatitudeString));
        }
    }

    public string MaxLatitudeString
    {

        get => maxLat == null ? string.Empty : CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, maxLat.Value);
        set
        {
            var lat = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, value);
            // Same rule as the minimum latitude, reversed: when a minimum is set, the new maximum
            // must lie strictly above it.
            if (minLat == null || lat > minLat)
            {
                maxLat = lat;
                UpdateMappedArea();
            }
            OnPropertyChanged(nameof(MaxLatitudeString));
        }
    }

    public string MaxLongitudeString
    {
        get => maxLon == null ? string.Empty : CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, maxLon.Value);
        set
        {
            var lon = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, value);
            // Longitude bounds follow the latitude rules; a rejected maximum longitude leaves the
            // field showing the previous value.
            if (minLon == null || lon > minLon)
            {
                maxLon = lon;
                UpdateMappedArea();
            }
            OnPropertyChanged(nameof(MaxLongitudeString));
        }
    }

    public string MinLongitudeString
    {
        get => minLon == null ? string.Empty : CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, minLon.Value);
        set
        {
            var lon = CoordinateFormatter.ParseCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, value);
            if (maxLon == null || lon < maxLon)
            {
                minLon = lon;
                UpdateMappedArea();
            }
            OnPropertyChanged(nameof(MinLongitudeString));
        }
    }
}

/*
 * Keeps one registry of tile sources, created on first use. The built-in source comes first,
 * followed by the sources restored from app state. The default is found by its stored cache id and
 * falls back to the first source. Adding, replacing or removing a source writes the whole list
 * back to app state, and setting the default stores its cache id.
 */
using System.Collections.Generic;
using System.Linq;
using LorroZo.MapTiles;

public sealed class MapSourceRegistry : ViewModelBase2
{
    private static MapSourceRegistry _instance = null;
    private readonly List<BruTileMapTileSource> _mapSources = new List<BruTileMapTileSource>();
    private BruTileMapTileSource _defaultMapSource;
    private MapSourceRegistry()
    {
        // Because the built-in source is added first, the list always holds at least one entry and
        // the First() fallback below cannot fail.
        _mapSources.Add(MapSourceFactory.CreateDefaultTileSource());

        var data = AppState.GetMapSourceCollection();
        if (data?.MapSources != null)
        {
            foreach (var mapSource in data.MapSources)
            {
                // A stored entry that converts to null is skipped instead of being added.
                var tileSource = Serialization.SerializableMapSource2BruTileMapTileSource(mapSource);
                if (tileSource != null)
                    MapSources.Add(tileSource);
            }
        }

        var defaultMapSourceIdentifier = AppState.GetDefaultMapSource();
        if (!string.IsNullOrEmpty(defaultMapSourceIdentifier))
            DefaultMapSource = MapSources?.FirstOrDefault(x => x.GetCacheId() == defaultMapSourceIdentifier);

        if (DefaultMapSource == null)
            DefaultMapSource = MapSources.First();
    }

    public static MapSourceRegistry GetInstance()
    {
        return _instance ?? (_instance = new MapSourceRegistry());
    }

    public List<BruTileMapTileSource> MapSources
    {
        get { return _mapSources; }
    }

    public BruTileMapTileSource DefaultMapSource
    {
        get
        {
            return _defaultMapSource;
        }
        private set
        {
            _defaultMapSource = value;
            OnPropertyChanged(nameof(DefaultMapSource));
        }
    }

    private void SaveSourcesToDisk()
    {
        var data = Serialization.MapSources2SerializableMapSourceCollection(MapSources);
        AppState.SetMapSourceCollection(data);
    }

    public void AddMapSource(BruTileMapTileSource mapSource)
    {
        MapSources.Add(mapSource);
        SaveSourcesToDisk();
    }

    public void ReplaceMapSource(BruTileMapTileSource mapSource)
    {
        // Sources are matched by cache id; an unknown id changes nothing and skips the save.
        var index = MapSources.FindIndex(x=>x.GetCacheId() == mapSource.GetCacheId());
        if (index == -1)
            return;
        MapSources[index] = mapSource;
        SaveSourcesToDisk();
    }

    public void RemoveMapSource(BruTileMapTileSource mapSource)
    {
        // A null argument compares against a null cache id. The list is saved even when nothing
        // was removed.
        var target = MapSources.FirstOrDefault(x => x.GetCacheId()== mapSource?.GetCacheId());
        if (target != null)
            MapSources.Remove(target);
        SaveSourcesToDisk();
    }

    /// <summary>
    /// The source is not checked against the list, and passing null stores a null default id.
    /// </summary>
    public void SetDefaultMapSource(BruTileMapTileSource mapSource)
    {
        DefaultMapSource = mapSource;
        AppState.SetDefaultMapSource(_defaultMapSource?.GetCacheId());
    }
}

/*
 * Abstract base for a BruTile map tile source. Each subclass reports its source type, produces a
 * SerializableMapSource for saving, and builds its own ITileSource. The base holds a display name,
 * a cache id and an enabled flag, which is stored in _show_in_list.
 */
using BruTile;
using System;

namespace LorroZo.MapTiles
{
    public abstract class BruTileMapTileSource
    {
        private bool _show_in_list;
        private string _name;
        private string _cache_id;

        public abstract eBrutileMapSourceType Type { get; }

        public abstract SerializableMapSource CreateSerializableSource();

        protected abstract ITileSource CreateTileSource();

        protected BruTileMapTileSource()
        {
        }

        protected BruTileMapTileSource(string friendlyName)
        {
            this.FriendlyName = friendlyName;
        }

        public bool GetIsEnabled()
        {
            return this._show_in_list;
        }

        public void SetIsEnabled(bool a)
        {
            this._show_in_list = a;
        }

        public string FriendlyName
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        public string GetCacheId()
        {
            return this._cache_id;
        }

        public void SetCacheId(string a)
        {
            this._cache_id = a;
        }

        public LazyTileSource<ITileSource> GetLazyTileSource()
        {
            // CreateTileSource is passed as a delegate rather than called here, so building the
            // tile source is left to the LazyTileSource wrapper. Each call returns a new wrapper.
            return new LazyTileSource<ITileSource>(new Func<ITileSource>(this.CreateTileSource));
        }

        public enum eBrutileMapSourceType
        {
            WMTS,
            WMS,
            WMSC,
            HTTP
        }
    }
}

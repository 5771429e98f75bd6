using System;
using System.Threading.Tasks;

namespace LorroZo.MapTiles
{
    /// <summary>
    /// Builds its value on a worker thread the first time Value is read; later reads share that
    /// task.
    /// </summary>
    public sealed class LazyTileSource<T>
    {
        private readonly Lazy<Task<T>> _value;

        public LazyTileSource(Func<T> factory)
        {
            _value = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public Task<T> Value => _value.Value;
    }
}

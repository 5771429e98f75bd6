using System.Collections.Generic;
using System.Linq;

namespace LorroZo.Core.Geo.Geometry
{
    /// <summary>
    /// The union of the extents of a set of providers. The set is kept by reference; the extent is
    /// worked out when made and again when the owner reports a change.
    /// </summary>
    public class CompositeGeographicExtent : IGeographicExtentProvider
    {
        private readonly IEnumerable<IGeographicExtentProvider> _providers;
        private GeographicExtent _extent;

        public CompositeGeographicExtent(IEnumerable<IGeographicExtentProvider> providers)
        {
            _providers = providers;
            ExtentProvidersChanged(null);
        }

        /// <summary>
        /// Null when no provider has an extent.
        /// </summary>
        public GeographicExtent Extent => _extent;

        public void ExtentProviderAdded(IGeographicExtentProvider provider)
        {
            var added = provider?.Extent;
            if (added != null)
            {
                _extent = _extent == null ? added.Clone() : _extent.Union(added);
            }
        }

        public void ExtentProvidersChanged(object args)
        {
            _extent = null;
            if (_providers == null)
            {
                return;
            }
            foreach (var provider in _providers.ToList())
            {
                ExtentProviderAdded(provider);
            }
        }
    }
}

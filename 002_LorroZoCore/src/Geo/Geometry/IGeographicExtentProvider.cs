/*
 * Contract for objects that expose their geographic extent through a read-only property.
 */
namespace LorroZo.Core.Geo.Geometry
{
	public interface IGeographicExtentProvider
	{
		GeographicExtent Extent { get; }
	}
}

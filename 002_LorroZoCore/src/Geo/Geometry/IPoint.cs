/*
 * Point with settable latitude and longitude that also supplies a geographic extent.
 */
namespace LorroZo.Core.Geo.Geometry
{
	public interface IPoint : IGeographicExtentProvider
	{
		double Latitude { get; set; }
		double Longitude { get; set; }
	}
}

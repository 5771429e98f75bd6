/*
 * Builds a multi-scale set of polygon levels. Level 0 holds clones of the input. Each later level
 * simplifies the level before it, using the tolerance at that index of Tolerances, so the number
 * of levels equals Tolerances.Length.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Geo.Operations;

#endregion

public sealed class PolygonLevels : MultiScaleBase<Polygon>
{
	public PolygonLevels(Polygon polygon)
	{
		SetLevels(BuildLevels(new List<Polygon> { polygon }));
	}

	public PolygonLevels(IEnumerable<Polygon> polygons)
	{
		IList<Polygon> polygonList = polygons != null ? (polygons as IList<Polygon> ?? polygons.ToList()) : null;
		// Null or empty input gives no levels at all, and BuildLevels is not called.
		SetLevels(polygonList != null && polygonList.Any() ? BuildLevels(polygonList) : new List<List<Polygon>>());
	}

	private List<List<Polygon>> BuildLevels(IEnumerable<Polygon> polygons)
	{
		List<List<Polygon>> levels = new List<List<Polygon>> { polygons.Select(v => v.Clone()).ToList() };
		for (int level = 1; level < Tolerances.Length; level++)
		{
			// Each level is simplified from the previous level's output, not from the originals,
			// so the simplification compounds from level to level.
			levels.Add(levels[levels.Count - 1].Select(p => PolyLineSimplification.SimplifyPolygon(p, Tolerances[level])).ToList());
		}
		return levels;
	}
}

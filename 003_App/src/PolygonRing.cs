/*
 * Treats a list of vertices as a closed ring. The edge at index i runs to vertex i+1, and the last
 * edge wraps back to vertex 0. A point's side of an edge is found from the sign of a cross
 * product.
 */
using System.Collections.Generic;

internal sealed class PolygonRing : List<Vertex3>
{
	private int NextIndex(int index)
	{
		if (index == base.Count - 1)
		{
			return 0;
		}
		return index + 1;
	}

	public void GetEdge(int index, out float dx, out float dy)
	{
		Point2D start = this[index];
		Point2D end = this[NextIndex(index)];
		dx = end.X - start.X;
		dy = end.Y - start.Y;
	}

	public bool IsLeftOf(int index, float x, float y)
	{
		GetEdge(index, out var edgeX, out var edgeY);
		// The x and y values are already offsets from the edge start. The result is true when edge
		// × offset is positive: edge (1,0) with offset (0,1) gives -1 < 0, so true.
		return (0f - y) * edgeX + x * edgeY < 0f;
	}

	public bool IsLeftOf(int index, Point2D point)
	{
		GetEdge(index, out var edgeX, out var edgeY);
		float offsetX = point.X - this[index].X;
		return (0f - (point.Y - this[index].Y)) * edgeX + offsetX * edgeY < 0f;
	}
}

/*
 * Maps points between latitude and longitude and a Web Mercator extent: ExtentToCorners projects
 * an extent's corners, and the other helpers use those corners to reach [-1, 1] normalized or
 * pixel coordinates, and to return from normalized ones. VertexData pairs a flat position with a
 * texture coordinate.
 */
using System;
using System.Windows;
using LorroZo.Core.Utils;

public struct VertexData {
	public SharpDX.Vector4 Position;

	public SharpDX.Vector2 TextureCoordinate;

	public VertexData(float x, float y, float u, float v) {
		Position = new SharpDX.Vector4(x, y, 0f, 1f);
		TextureCoordinate = new SharpDX.Vector2(u, v);
	}

}

public sealed class WebMercatorHelper {
    /// <summary>
    /// minPoint is the projected north-west corner and maxPoint the south-east; the array holds
    /// both pairs, longitude first, in radians.
    /// </summary>
    internal static void ExtentToCorners(LorroZo.Core.Geo.Geometry.GeographicExtent extent, out Point minPoint, out Point maxPoint) {
        double[] array = new double[4]
        {
            MathUtils.to_radians(extent.MinLongitude),
            MathUtils.to_radians(extent.MaxLatitude),
            MathUtils.to_radians(extent.MaxLongitude),
            MathUtils.to_radians(extent.MinLatitude)
        };
        LorroZo.Core.Geo.Operations.web_mercator_projection.TransformForward(array, 0, 2);
        minPoint = new Point {
            X = array[0],
            Y = array[1]
        };
        maxPoint = new Point {
            X = array[2],
            Y = array[3]
        };
    }

    /// <summary>
    /// The south edge maps to Y = -1 and the north edge to +1; a point midway between the projected
    /// corners gives (0, 0).
    /// </summary>
    public static Point ToNormalizedPoint(Point minPoint, Point maxPoint, LorroZo.Core.Geo.Geometry.Point point) {
        return new Point {
            X = (MathUtils.to_radians(point.Longitude) - minPoint.X) / (maxPoint.X - minPoint.X) * 2.0 - 1.0,
            Y = (Math.Log(Math.Tan(Math.PI / 4.0 + 0.5 * MathUtils.to_radians(point.Latitude))) - maxPoint.Y) / (minPoint.Y - maxPoint.Y) * 2.0 - 1.0
        };
    }

    public static LorroZo.Core.Geo.Geometry.Point FromNormalizedPoint(Point minPoint, Point maxPoint, Point point) {
        // (1 + v) / 2 turns [-1, 1] back into [0, 1] before scaling across the extent.
        var array = new double[2] {(1.0 + point.X) / 2.0 * (maxPoint.X - minPoint.X) + minPoint.X, (1.0 + point.Y) / 2.0 * (minPoint.Y - maxPoint.Y) + maxPoint.Y};
	    LorroZo.Core.Geo.Operations.web_mercator_projection.TransformInverse(array, 0, 1);
        return new LorroZo.Core.Geo.Geometry.Point(MathUtils.to_degrees(array[1]), MathUtils.to_degrees(array[0]));
    }

    public static void ToPixelCoordinates(Point minPoint, Point maxPoint, LorroZo.Core.Geo.Geometry.Point point, int width, int height, out int x, out int y) {
        double[] array = new double[2] {MathUtils.to_radians(point.Longitude), MathUtils.to_radians(point.Latitude)};
	    LorroZo.Core.Geo.Operations.web_mercator_projection.TransformForward(array, 0, 1);
        x = (int) Math.Round((array[0] - minPoint.X) / (maxPoint.X - minPoint.X) * width);
        // Rows count down from the top: the south edge gives y = height, the north edge 0.
        y = height - (int) Math.Round((array[1] - maxPoint.Y) / (minPoint.Y - maxPoint.Y) * height);
    }
}

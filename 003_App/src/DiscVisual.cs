/*
 * Builds a flat 30-sided disc in the plane z = depth as a triangle fan around a centre vertex, and
 * sets it as the visual's content with one material on both faces.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

public sealed class DiscVisual : ModelVisual3D {

	public DiscVisual(double radius, double depth, Material frontMaterial) {
		base.Content = CreateSphere(radius, depth, frontMaterial);
	}

	private Model3D CreateSphere(double radius, double depth, Material frontMaterial) {

		var numVertices = 30.0;
		// 12 degrees per rim step.
		var angle = 2 * Math.PI / numVertices;
		var lpv = new List<Point3D>();
		var lv = new List<System.Windows.Point>();


		// The centre vertex sits at the origin, the same point the rim points are placed around.
		lpv.Add(new Point3D(0, 0, depth));
		lv.Add(new System.Windows.Point(0.5, 0.5));

		for (var i = 0; i < numVertices; i++)
		{
			lpv.Add(new Point3D(Math.Cos(angle * i) * radius, Math.Sin(angle * i) * radius, depth));
			// Rim texture coordinates trace the circle inscribed in the unit square, e.g. angle 0
			// gives (1, 0.5).
			lv.Add(new System.Windows.Point((Math.Cos(angle * i) + 1) * 0.5, (Math.Sin(angle * i) + 1) * 0.5));
		}


		var mesh = new MeshGeometry3D();
		for (var i = 0; i < lpv.Count; i++)
		{
			mesh.Positions.Add(lpv[i]);
			mesh.TextureCoordinates.Add(lv[i]);
			mesh.TriangleIndices.Add(0);
			mesh.TriangleIndices.Add(i);
			// The last rim vertex closes the fan back to vertex 1.
			if (i < lpv.Count - 1)
			{
				mesh.TriangleIndices.Add(i + 1);
			}
			else
			{
				mesh.TriangleIndices.Add(1);
			}
		}
		mesh.Freeze();

		var model = new GeometryModel3D { Geometry = mesh, Material = frontMaterial, BackMaterial = frontMaterial };


		return model;
	}
}

/*
 * Builds vertex and index lists for a unit quad centred on the origin and a triangle-fan circle.
 */
using System;
using System.Collections.Generic;

internal sealed class MeshPrimitives
{
    internal static void CreateQuad(out List<Vertex2> vertices, out List<uint> indices)
    {
        vertices = new List<Vertex2>
        {
            new Vertex2(-0.5f, -0.5f, 1f), new Vertex2(0.5f, -0.5f, 1f), new Vertex2(0.5f, 0.5f, 1f), new Vertex2(-0.5f, 0.5f, 1f)
        };
        // Two triangles, 0-1-2 and 3-0-2, sharing the diagonal from corner 0 to corner 2.
        indices = new List<uint> { 0, 1, 2, 3, 0, 2 };
    }

    internal static void CreateCircle(out List<Vertex2> vertices, out List<uint> indices, float radius, uint segments)
    {
        vertices = new List<Vertex2>();
        indices = new List<uint>();
        var angle = 2d * Math.PI / segments;
        vertices.Add(new Vertex2(0f, 0f, 0f));

        for (var i = 0; i < segments; i++)
            vertices.Add(new Vertex2((float)(Math.Cos(angle * i) * radius), (float)(Math.Sin(angle * i) * radius), 1f));

        // The first triangle joins the last rim vertex back to the first, and the loop then pairs
        // each rim vertex with its predecessor, walking downward. With four segments the rim
        // points sit at 0, 90, 180 and 270 degrees.
        indices.Add(0);
        indices.Add(1);
        indices.Add((uint)(vertices.Count - 1));
        for (var i = vertices.Count - 1; i > 0; i--)
        {
            indices.Add(0);
            indices.Add((uint)i);
            indices.Add((uint)(i - 1));
        }
    }
}

/*
 * Turns track segments into one vertex array, one triangle index array and a list of index ranges
 * that share a texture. Each segment becomes seven vertices and five triangles through one of two
 * tessellations that alternate, counted separately for port and starboard segments, and its
 * indices are shifted by the number of vertices already emitted.
 */
using LorroZo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MeshBuilder
{
    /// <summary>
    /// Each range is (texture, (first index, index count)), and a new range starts whenever the
    /// texture differs from the previous segment's. For textures 2, 2, 5 at 15 indices per segment
    /// the result is (2, (0, 30)) and (5, (30, 15)); with no segments it is a single (-1, (0, 0)).
    /// </summary>
    internal static List<Tuple<int, Tuple<int, int>>> BuildStrips(List<TrackSegment> segments,
        out Vertex[] vertices, out uint[] indices)
    {
        var allVertices = new List<Vertex>();
        var allIndices = new List<uint>();
        var alternatePort = false;
        var alternateStarboard = false;
        var ranges = new List<Tuple<int, Tuple<int, int>>>();
        var currentTexture = -1;
        var rangeStart = 0;

        foreach (var segment in segments)
        {
            if (currentTexture != segment.TextureIndex)
            {
                if (currentTexture != -1)
                    ranges.Add(new Tuple<int, Tuple<int, int>>(currentTexture,
                        new Tuple<int, int>(rangeStart, allIndices.Count - rangeStart)));
                currentTexture = segment.TextureIndex;
                rangeStart = allIndices.Count;
            }

            List<Vertex> segmentVertices;
            List<uint> segmentIndices;
            if (segment.PortStarboard == ePortStarboard.Port)
                Tessellate(segment, out segmentVertices, out segmentIndices, ref alternatePort);
            else
                Tessellate(segment, out segmentVertices, out segmentIndices, ref alternateStarboard);

            // Indices are offset before the vertices are appended, so the count is that of earlier
            // segments: with 14 vertices present, local index 3 becomes 17.
            allIndices.AddRange(segmentIndices.Select(x => x + (uint)allVertices.Count));
            allVertices.AddRange(segmentVertices);
        }

        ranges.Add(new Tuple<int, Tuple<int, int>>(currentTexture,
            new Tuple<int, int>(rangeStart, allIndices.Count - rangeStart)));
        vertices = allVertices.ToArray();
        indices = allIndices.ToArray();
        return ranges;
    }

    internal static void Tessellate(TrackSegment segment, out List<Vertex> vertices, out List<uint> indices, ref bool alternate)
    {
        // A false flag selects TessellateAlternate, so the first segment on each side uses it and
        // later ones switch on every call.
        if (alternate)
            Tessellate(segment, out vertices, out indices);
        else
            TessellateAlternate(segment, out vertices, out indices);
        alternate = !alternate;
    }

    internal static void Tessellate(TrackSegment segment, out List<Vertex> vertices, out List<uint> indices)
    {
        // Edge D to B gets its midpoint and edge C to A its quarter points, the reverse of
        // TessellateAlternate; in both, weight falls from 1 at C and D to 0 at A and B.
        vertices = new List<Vertex>
        {
            WithWeight(segment.GetCornerD(), 1f),
            WithWeight(segment.GetCornerD().Interpolate(segment.GetCornerB(), 0.5f), 0.5f),
            WithWeight(segment.GetCornerB(), 0f),
            WithWeight(segment.GetCornerC(), 1f),
            WithWeight(segment.GetCornerC().Interpolate(segment.GetCornerA(), 0.25f), 0.75f),
            WithWeight(segment.GetCornerC().Interpolate(segment.GetCornerA(), 0.75f), 0.25f),
            WithWeight(segment.GetCornerA(), 0f)
        };
        if (segment.PortStarboard == ePortStarboard.Port)
        {
            // Starboard lists hold the same triangles with the vertex order reversed, flipping the
            // winding.
            indices = new List<uint> { 0, 3, 4, 0, 4, 1, 1, 4, 5, 1, 5, 2, 2, 5, 6 };
            return;
        }
        indices = new List<uint> { 4, 3, 0, 1, 4, 0, 5, 4, 1, 2, 5, 1, 6, 5, 2 };
    }

    private static Vertex WithWeight(Vertex vertex, float weight)
    {
        // Copies the vertex with the new weight; a Side of 0 stays Port and any other value
        // becomes Starboard.
        return new Vertex(vertex.Position.X, vertex.Position.Y, vertex.Position.Z,
            vertex.Normal.X, vertex.Normal.Y, vertex.Normal.Z, vertex.Range,
            vertex.TexCoord.X, vertex.TexCoord.Y, weight,
            vertex.Side == 0 ? ePortStarboard.Port : ePortStarboard.Starboard);
    }

    internal static void TessellateAlternate(TrackSegment segment, out List<Vertex> vertices, out List<uint> indices)
    {
        vertices = new List<Vertex>
        {
            WithWeight(segment.GetCornerD(), 1f),
            WithWeight(segment.GetCornerD().Interpolate(segment.GetCornerB(), 0.25f), 0.75f),
            WithWeight(segment.GetCornerD().Interpolate(segment.GetCornerB(), 0.75f), 0.25f),
            WithWeight(segment.GetCornerB(), 0f),
            WithWeight(segment.GetCornerC(), 1f),
            WithWeight(segment.GetCornerC().Interpolate(segment.GetCornerA(), 0.5f), 0.5f),
            WithWeight(segment.GetCornerA(), 0f)
        };
        if (segment.PortStarboard == ePortStarboard.Port)
        {
            indices = new List<uint> { 0, 4, 1, 1, 4, 5, 1, 5, 2, 2, 5, 6, 2, 6, 3 };
            return;
        }
        indices = new List<uint> { 1, 4, 0, 5, 4, 1, 2, 5, 1, 6, 5, 2, 3, 6, 2 };
    }
}

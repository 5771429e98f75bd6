using System.Collections.Generic;

/// <summary>
/// Turns the echo quads into one triangle list: echoes in sequence and distance order, four
/// vertices each and two triangles over them.
/// </summary>
internal static class SonarGeometryBuilder
{
    internal static void Build(List<SonarEcho> echoes, out List<VertexData2> vertices, out List<uint> indices)
    {
        echoes.Sort();
        vertices = new List<VertexData2>(echoes.Count * 4);
        indices = new List<uint>(echoes.Count * 6);
        foreach (SonarEcho echo in echoes)
        {
            uint first = (uint)vertices.Count;
            vertices.Add(echo.GetFirstSegment());
            vertices.Add(echo.GetSecondSegment());
            vertices.Add(echo.GetThirdSegment());
            vertices.Add(echo.GetFourthSegment());
            // The callers give the corners in ring order first, second, fourth, third.
            indices.AddRange(new[] { first, first + 1, first + 3, first, first + 3, first + 2 });
        }
    }
}

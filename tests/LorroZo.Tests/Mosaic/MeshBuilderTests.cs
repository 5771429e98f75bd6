using System.Collections.Generic;
using System.Linq;
using LorroZo.Core;
using Xunit;

namespace LorroZo.Tests.Mosaic
{
    public class MeshBuilderTests
    {
        // A port quad from time t to t + 1, one unit wide.
        private static TrackSegment Quad(int texture, int t)
        {
            Vertex Corner(float x, float y) => new Vertex(x, y, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, ePortStarboard.Port);
            return new TrackSegment(texture, t, ePortStarboard.Port,
                Corner(0f, t), Corner(0f, t + 1), Corner(1f, t + 1), Corner(1f, t), 0);
        }

        [Fact]
        public void A_texture_that_comes_back_starts_a_new_run()
        {
            var runs = MeshBuilder.BuildStrips(new List<TrackSegment> { Quad(1, 0), Quad(1, 1), Quad(2, 2), Quad(1, 3) },
                out var vertices, out var indices);

            Assert.Equal(new[] { (1, 0, 30), (2, 30, 15), (1, 45, 15) },
                runs.Select(r => (r.Item1, r.Item2.Item1, r.Item2.Item2)));
            Assert.Equal(28, vertices.Length);
            Assert.Equal(60, indices.Length);
        }

        [Fact]
        public void Neighbouring_quads_split_their_common_edge_at_the_same_points()
        {
            MeshBuilder.BuildStrips(new List<TrackSegment> { Quad(0, 0), Quad(0, 1) }, out var vertices, out _);

            // The first quad's end edge (its first four vertices) is the second quad's start edge
            // (its last four), far to near.
            Assert.Equal(vertices.Take(4).Select(v => v.Position), vertices.Skip(10).Select(v => v.Position));
            Assert.Equal(new[] { 1f, 0.75f, 0.25f, 0f }, vertices.Take(4).Select(v => v.Position.X));
        }
    }
}

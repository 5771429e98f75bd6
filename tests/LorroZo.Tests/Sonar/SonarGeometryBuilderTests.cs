using System.Collections.Generic;
using LorroZo.Core;
using Xunit;

namespace LorroZo.Tests.Sonar
{
    public class SonarGeometryBuilderTests
    {
        private static VertexData2 Corner(float x) => new VertexData2(x, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f);

        [Fact]
        public void Echoes_become_two_triangles_each_in_sequence_order()
        {
            var echoes = new List<SonarEcho>
            {
                new SonarEcho(2, 0f, ePortStarboard.Port, Corner(20), Corner(21), Corner(22), Corner(23)),
                new SonarEcho(1, 0f, ePortStarboard.Port, Corner(10), Corner(11), Corner(12), Corner(13)),
            };

            SonarGeometryBuilder.Build(echoes, out var vertices, out var indices);

            Assert.Equal(new[] { 10f, 11f, 13f, 12f, 20f, 21f, 23f, 22f }, vertices.ConvertAll(v => v.Colour.X));
            Assert.Equal(new uint[] { 0, 1, 3, 0, 3, 2, 4, 5, 7, 4, 7, 6 }, indices);
        }
    }
}

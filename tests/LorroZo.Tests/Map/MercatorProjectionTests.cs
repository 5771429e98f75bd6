using System;
using Xunit;

namespace LorroZo.Tests.Map
{
    public class MercatorProjectionTests
    {
        [Fact]
        public void Projected_positions_unproject_to_where_they_were_and_the_equator_stays_at_zero()
        {
            double[] v = { 0.3, 0.0, -1.2, 0.9 };
            MercatorProjection.ProjectMercator(v, 0, 2);
            Assert.Equal(0.0, v[1], 12);
            Assert.Equal(Math.Log(Math.Tan(Math.PI / 4 + 0.45)), v[3], 12);
            MercatorProjection.UnprojectMercator(v, 0, 2);
            Assert.Equal(new[] { 0.3, 0.0, -1.2, 0.9 }, v, new Tolerance());
        }

        private sealed class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-12;
            public int GetHashCode(double d) => 0;
        }
    }
}

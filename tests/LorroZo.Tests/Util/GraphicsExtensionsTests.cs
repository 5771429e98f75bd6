using SharpDX;
using Xunit;

namespace LorroZo.Tests.Util
{
    public class GraphicsExtensionsTests
    {
        [Fact]
        public void A_point_is_moved_by_the_translation_and_a_direction_is_not()
        {
            var m = Matrix.Identity;
            m.M14 = 5;

            var point = m.TransformPoint(new Vector3(1, 2, 3));
            var direction = m.TransformDirection(new Vector3(1, 2, 3));

            Assert.Equal(new Vector3(6, 2, 3), point);
            Assert.Equal(new Vector3(1, 2, 3), direction);
        }
    }
}

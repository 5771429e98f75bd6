using Views;
using Xunit;

namespace LorroZo.Tests.Export
{
    public class ExportGuardTests
    {
        [Fact]
        public void Export_gates_refuse_while_the_licence_is_not_activated()
        {
            Assert.False(ExportGuard.CanExport());
            Assert.False(ExportGuard.IsAT5Available());
        }
    }
}

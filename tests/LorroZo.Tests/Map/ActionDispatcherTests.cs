using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace LorroZo.Tests.Map
{
    public class ActionDispatcherTests
    {
        [Fact]
        public void Queued_layer_writes_run_in_order_and_Invoke_waits_for_them()
        {
            var order = new List<int>();
            ActionDispatcher.QueueUserInteractiveTask(() => { Thread.Sleep(50); order.Add(1); });
            ActionDispatcher.QueueUserInteractiveTask(() => throw new System.InvalidOperationException());
            ActionDispatcher.QueueUserInteractiveTask(() => order.Add(2));

            ActionDispatcher.Invoke(() => order.Add(3));

            Assert.Equal(new[] { 1, 2, 3 }, order);
        }
    }
}

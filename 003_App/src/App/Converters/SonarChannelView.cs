/*
 * Wraps the base view, passing null as its third argument and setting oxd to false.
 */
using LorroZo.Core;

namespace App.Converters
{
    public sealed class SonarChannelView : SonarChannelViewBase
    {
        public SonarChannelView(eSonarChannel channel, ChannelOptions options) : base(channel, options, null)
        {
            oxd = false;
        }
    }
}

/*
 * A sonar channel item for one channel and filter that starts out hidden.
 */
using LorroZo.Core;

namespace App.Commands
{
    public sealed class SonarDetailPath : SonarChannelItem
    {
        public SonarDetailPath(eSonarChannel channel, ChannelFilter filter)
            : base(channel, filter, null, true)
        {
            isVisible = false;
        }
    }
}

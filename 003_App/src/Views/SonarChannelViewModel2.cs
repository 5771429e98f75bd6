/*
 * Channel list item for a sonar channel that starts out hidden.
 */
using LorroZo.Core;

namespace Views
{
    public sealed class SonarChannelViewModel2 : ChannelItem
    {
        public SonarChannelViewModel2(eSonarChannel channel, ChannelDropHandler model) : base(channel, model,null,true)
        {
            isVisible = false;
        }
    }
}

using System;
using LorroZo.Core;

public static class SonarPaneFactory
{
    /// <summary>
    /// Provision the pane for displaying the sonar data of a channel.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="sample"></param>
    /// <param name="channel"></param>
    /// <returns></returns>
    public static RefreshableVisual CreateSonarPane(SonarTrackControl control, SonarSample sample,
        SonarChannelViewModel channel)
    {
        // The echogram channels share the plain visual; the two sidescan halves get the sidescan pane.
        switch (sample.Channel)
        {
            case eSonarChannel.Primary:
            case eSonarChannel.Secondary:
            case eSonarChannel.Downscan:
                {
                    return new RefreshableVisual(control, sample, channel);
                }
            case eSonarChannel.SidescanPort:
            case eSonarChannel.SidescanStarboard:
                {
                    return new SidescanPane(control, sample, channel);
                }
            case eSonarChannel.SidescanBoth:
            default:
                // The joined sidescan channel (whose samples keep their halves' channels) and any other
                // channel have no pane here and throw.
                throw new ArgumentOutOfRangeException();
        }
    }
}

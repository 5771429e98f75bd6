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
        // Port, starboard and both share the plain visual; multibeam sides get the sidescan pane.
        switch (sample.Channel)
        {
            case eSonarChannel.Port:
            case eSonarChannel.Starboard:
            case eSonarChannel.Both:
                {
                    return new RefreshableVisual(control, sample, channel);
                }
            case eSonarChannel.MultibeamPort:
            case eSonarChannel.MultibeamStarboard:
                {
                    return new SidescanPane(control, sample, channel);
                }
            case eSonarChannel.Downward:
            default:
                // Downward and any other channel have no pane here and throw.
                throw new ArgumentOutOfRangeException();
        }
    }
}

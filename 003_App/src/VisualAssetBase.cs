using System.Windows.Media;

public abstract class VisualAssetBase : DrawingVisual
{
    protected SonarTrackControl Host;

    public abstract void Render3();

    protected VisualAssetBase(SonarTrackControl host)
    {
        Host = host;
    }
}

// A plain stand-in for the renderer infrastructure, which no source declares: a renderer holds the
// device state it draws with, creating its resources when given one and releasing them when it
// is taken away.
public abstract class BaseRenderer<T> where T : GraphicsDeviceState
{
    private T deviceState;

    protected BaseRenderer()
    {
    }

    public T GetDeviceState()
    {
        return deviceState;
    }

    public void SetDeviceState(T state)
    {
        if (deviceState != null)
            ReleaseResources();
        deviceState = state;
        if (deviceState != null)
            CreateResources();
    }

    protected abstract void CreateResources();

    protected abstract void ReleaseResources();

    public abstract void Render(TimingEventArgs args);
}

using SharpDX.DXGI;

/// <summary>
/// Finds the first graphics adapter; what it creates is tracked by the bag it is given.
/// </summary>
public static class AdapterFactory
{
    /// <summary>
    /// Null when the machine has no adapter.
    /// </summary>
    public static Adapter CreateAdapter(DisposableBag disposables)
    {
        Factory1 factory = disposables.Track(new Factory1());
        return factory.GetAdapterCount1() > 0 ? disposables.Track(factory.GetAdapter1(0)) : null;
    }
}

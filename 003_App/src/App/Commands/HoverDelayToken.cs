namespace App.Commands
{
    /// <summary>
    /// Identifies one delayed mouse-leave timer registered with the provider, so it can be removed
    /// again before it fires.
    /// </summary>
    internal sealed class HoverDelayToken
    {
    }
}

using System;

/// <summary>
/// The event data of BoundsEventHandler.
/// </summary>
public sealed class BoundsArgs : EventArgs
{
}

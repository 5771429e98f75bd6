using System;

/// <summary>
/// The base of the option sets a tide adjustment can apply to (display and Humminbird export).
/// </summary>
[Serializable]
public abstract class TideOptions
{
}

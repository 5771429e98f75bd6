using System;

/// <summary>
/// Carries the one component whose change is reported.
/// </summary>
public sealed class ComponentEventArgs : EventArgs
{
    private readonly ComponentViewModel component;

    public ComponentEventArgs(ComponentViewModel component)
    {
        this.component = component;
    }

    public ComponentViewModel GetComponent()
    {
        return component;
    }
}

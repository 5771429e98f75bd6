using System;

/// <summary>
/// The base of the colour selectors a vector style editor shows for fill and line: each holds one
/// VectorColour and tells its listeners when that colour changes.
/// </summary>
public abstract class ColourSelectorViewModel : ViewModelBase2
{
    private EventHandler<EventArgs> colourChanged;

    public abstract IColourSource VectorColour { get; set; }

    public void AddColourChangedHandler(EventHandler<EventArgs> handler)
    {
        colourChanged += handler;
    }

    public void RemoveColourChangedHandler(EventHandler<EventArgs> handler)
    {
        colourChanged -= handler;
    }

    protected void OnVectorColourChanged()
    {
        OnPropertyChanged(nameof(VectorColour));
        colourChanged?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// The base of the view models shown in dock windows: a name, an icon and whether the window may be
/// closed. The kind tests for views are in ViewModelBase3.Kinds.cs.
/// </summary>
public abstract partial class ViewModelBase3 : ViewModelBase2
{
    public abstract string Name { get; set; }

    protected bool canClose = true;

    public virtual string ImageSource => null;


    /// <summary>
    /// Defaults to true. Subclasses may override it or set canClose.
    /// </summary>
    public virtual bool CanClose
    {
        get => canClose;
        set => canClose = value;
    }


    public virtual string serialize_state()
    {
        return null;
    }
}

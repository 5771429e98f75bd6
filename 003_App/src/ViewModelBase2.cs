using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// The property-changed base of the view models and observable models.
/// </summary>
public abstract class ViewModelBase2 : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// An empty property name tells bindings that every property may have changed.
    /// </summary>
    protected void NotifyAllPropertiesChanged()
    {
        OnPropertyChanged(string.Empty);
    }
}

using System.Windows.Input;

/// <summary>
/// The base of the dialog and document view models. A dialog's window closes when DialogResult is
/// set; a document's tab reads Name, ImageSource and CanClose.
/// </summary>
public class ViewModelBase : ViewModelBase2
{
    private bool? dialogResult;

    public virtual string Name { get; set; }

    public virtual string ImageSource => null;

    public bool CanClose { get; set; } = true;

    public bool? DialogResult
    {
        get { return dialogResult; }
        set
        {
            dialogResult = value;
            OnPropertyChanged(nameof(DialogResult));
        }
    }

    /// <summary>
    /// Subclasses tell here whether their input may be applied.
    /// </summary>
    protected virtual bool CanApplyChanges()
    {
        return true;
    }

    /// <summary>
    /// Subclasses apply their changes first and then call the base, which closes the dialog with
    /// true.
    /// </summary>
    protected virtual void ApplyChanges()
    {
        DialogResult = true;
    }

    /// <summary>
    /// The OK button of a dialog's window: applies the changes when they may be applied.
    /// </summary>
    public ICommand ApplyChangesCommand => new RelayCommand(p => ApplyChanges(), p => CanApplyChanges());

    /// <summary>
    /// Closes the dialog with true once the user has confirmed.
    /// </summary>
    protected virtual void ConfirmClose()
    {
        DialogResult = true;
    }

    /// <summary>
    /// Closes the dialog with false: nothing was applied.
    /// </summary>
    protected void CloseDialog()
    {
        DialogResult = false;
    }

    /// <summary>
    /// Subclasses that keep something when the dialog closes do it here and then call the base,
    /// which closes the dialog.
    /// </summary>
    protected virtual void OnClosed()
    {
        CloseDialog();
    }

    protected void InvalidateCommands()
    {
        CommandManager.InvalidateRequerySuggested();
    }

    public virtual string SaveViewState()
    {
        return null;
    }

    public virtual void RestoreViewState(string state)
    {
    }
}

/// <summary>
/// What a MessageDialog shows; set before the dialog is shown.
/// </summary>
public sealed class MessageDialogViewModel
{
    public string Title { get; set; }

    public string Header { get; set; }

    public string Message { get; set; }

    public string Details { get; set; }

    public string CloseButtonText { get; set; }

    public bool ShowCancelButton { get; set; }

    /// <summary>
    /// Shows the details, such as an exception's stack trace.
    /// </summary>
    public bool ShowErrorTools { get; set; }
}

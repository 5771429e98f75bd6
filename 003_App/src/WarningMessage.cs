/// <summary>
/// Holds a header and warning text; neither setter raises a change notification.
/// </summary>
public sealed class WarningMessage : ViewModelBase
{
    private string m_header;
    private string m_warningText;

    public string Header
    {
        get { return m_header; }
        set { m_header = value; }
    }

    public string Warningtext
    {
        get { return m_warningText; }
        set { m_warningText = value; }
    }
}

/// <summary>
/// Holds the texts a message dialog shows: a title, a header, details text, and tooltips for the OK
/// and Cancel buttons. The constructor fills only the two tooltips from the string table, so the
/// other three stay null until a caller sets them. Each setter only assigns its field.
/// </summary>
public sealed class MessageDialogText : ViewModelBase
{
    private string title, header, detailsText, toolTipOk, toolTipCancel;

    public MessageDialogText()
    {
        this.ToolTipCancel = StringTable.Lookup(303870029);
        this.ToolTipOK = StringTable.Lookup(303870046);
    }

    #region custom vars

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public string Header
    {
        get { return header; }
        set { header = value; }
    }

    public string DetailsText
    {
        get { return detailsText; }
        set { detailsText = value; }
    }

    public string ToolTipOK
    {
        get { return toolTipOk; }
        set { toolTipOk = value; }
    }

    public string ToolTipCancel
    {
        get { return toolTipCancel; }
        set { toolTipCancel = value; }
    }

    #endregion
}

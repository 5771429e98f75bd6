internal sealed class LabeledItem : ViewModelBase
{
    private string _name;
    private string _title;
    private string _header;

    public LabeledItem() {}

    public string Name { get => _name; set { _name = value; OnPropertyChanged(StringTable.Lookup(303940424)); } }

    /// <summary>
    /// Throws if Name is null.
    /// </summary>
    protected override bool CanApplyChanges() { return Name.Length > 0; }

    public string Title { get => _title; set => _title = value; }
    public string Header { get => _header; set => _header = value; }
}

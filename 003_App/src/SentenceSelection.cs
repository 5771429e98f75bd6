/*
 * View model pairing an NMEA sentence identifier with a selected flag. Setting either property
 * marks the instance changed and raises a change notification.
 */
using NMEA;

public sealed class SentenceSelection : ViewModelBase2
{
    private bool _selected;
    private SentenceIdentifiers _sentenceName;
    private bool _changed;

    public SentenceSelection(SentenceIdentifiers sentenceName, bool selected)
    {
        _sentenceName = sentenceName;
        // Fields are set directly, so a new instance starts unchanged.
        _selected = selected;
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            _selected = value;
            Changed = true;
            OnPropertyChanged(StringTable.Lookup(303870874));
        }
    }

    public SentenceIdentifiers SentenceName
    {
        get { return _sentenceName; }
        set
        {
            _sentenceName = value;
            Changed = true;
            OnPropertyChanged(StringTable.Lookup(303870869));
        }
    }

    public bool Changed
    {
        get { return _changed; }
        // Nothing here resets Changed, so it stays true after any assignment, even one that
        // repeats the current value.
        private set { _changed = value; }
    }
}

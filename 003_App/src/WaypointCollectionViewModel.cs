/// <summary>
/// What the new waypoint collection dialog asks for: the collection's name and its colour (an
/// index into the waypoint palette).
/// </summary>
public sealed class WaypointCollectionViewModel : ViewModelBase2
{
    private string _name;
    private int _colourID;

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            OnPropertyChanged("Name");
        }
    }

    public int ColourID
    {
        get { return _colourID; }
        set
        {
            _colourID = value;
            OnPropertyChanged("ColourID");
        }
    }
}

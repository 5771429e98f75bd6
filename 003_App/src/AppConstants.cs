/// <summary>
/// Property names raised in PropertyChanged and compared by the listeners.
/// </summary>
public static class AppConstants
{
    public const string PNVisible = "Visible";
    public const string PNSelectedWaypoint = "SelectedWaypoint";
}

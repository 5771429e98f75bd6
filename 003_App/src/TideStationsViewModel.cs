/// <summary>
/// The tide station part of the settings screen; the settings view model holds one.
/// </summary>
public sealed class TideStationsViewModel : ViewModelBase
{
}

/// <summary>
/// Loads WMTS tile sources from a URL. ConnectCommand is enabled only for a well-formed absolute
/// URL. When it runs, it downloads the response over HTTP, parses it with BruTile into TileSources,
/// and notifies all properties. Errors go to ExceptionReporter instead of propagating.
/// </summary>
public sealed class WmtsSourceLoader : ViewModelBase
{
    private string url;

    private System.Collections.Generic.IEnumerable<BruTile.ITileSource> tileSources;
    private string friendlyName = StringTable.Lookup(303848955);


    public WmtsSourceLoader()
    {
    }
    public string FriendlyName {
        get {
            return friendlyName;
        }

        set {
            friendlyName = value;
        }
    }
    public string URL {
        get {
            return url;
        }

        set {
            url = value;
        }
    }
    
    public System.Collections.Generic.IEnumerable<BruTile.ITileSource> TileSources 
    {
        get 
        {
            return tileSources;
        }

        private set 
        {
            tileSources = value;
        }
    }

    public System.Windows.Input.ICommand ConnectCommand
    {
        get
        {
            return new RelayCommand(
                new System.Action<object>(ExecuteConnect), 
                new System.Predicate<object>(CanExecuteConnect));
        }
    }

    private bool IsValidUrl(string address)
    {
        return System.Uri.IsWellFormedUriString(address, System.UriKind.Absolute);
    }

    /// <summary>
    /// Blocks on the task's Result, so the caller waits for the download. Any failure, including
    /// the AggregateException thrown by Result, is reported, and TileSources then keeps its
    /// previous value.
    /// </summary>
    protected void LoadTileSources()
    {
        try
        {
            using (var client = new System.Net.Http.HttpClient())
            using (System.Threading.Tasks.Task<System.IO.Stream> streamTask =
                client.GetStreamAsync(this.URL.ToString()))
            {
                this.TileSources = BruTile.Wmts.WmtsParser.Parse(streamTask.Result, 
                  BruTile.Wmts.BoundingBoxAxisOrderInterpretation.Natural);
            }

            NotifyAllPropertiesChanged();
        }
        catch (System.Exception exception)
        {
            ExceptionReporter.ReportException(exception);
        }
    }
      
    // bind commands
    private void ExecuteConnect(object parameter)
    {
        LoadTileSources();
    }
    private bool CanExecuteConnect(object parameter)
    {
        // IsWellFormedUriString returns false for null or empty input, so the command stays
        // disabled until a URL is entered.
        return IsValidUrl(URL);
    }
}

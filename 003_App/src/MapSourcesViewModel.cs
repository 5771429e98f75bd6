/*
 * Keeps a bindable list of tile map sources read from the shared MapSourceRegistry and offers
 * commands to add, edit and delete them through modal dialogs. Each command changes the registry
 * first and then mirrors the change in MapSources, either directly or by rebuilding the list.
 * SelectedMapSource decides which entry edit and delete act on.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LorroZo.MapTiles;
using Views;

public sealed class MapSourcesViewModel : ViewModelBase
{
	private readonly NotifyingCollection<MapTileSourceLayer> _mapSources;
	private MapTileSourceLayer _selectedBruTileMapSourceViewModel;
	public MapSourcesViewModel()
	{
		_mapSources = new NotifyingCollection<MapTileSourceLayer>();
		ReloadMapSources();
	}

    /// <summary>
    /// Rebuilds the list from the registry and adds only sources whose GetIsEnabled returns false,
    /// so each call replaces every MapTileSourceLayer with a new object.
    /// </summary>
    public void ReloadMapSources()
    {
        MapSources.Clear();

        foreach (BruTileMapTileSource bruTileMapTileSource in MapSourceRegistry.GetInstance().MapSources)
        {
            if (!bruTileMapTileSource.GetIsEnabled())
            {
                MapSources.Add(new MapTileSourceLayer(bruTileMapTileSource));
            }
        }
    }

	public NotifyingCollection<MapTileSourceLayer> MapSources
	{
		get { return _mapSources; }
	}

	public MapTileSourceLayer SelectedMapSource
	{
		get { return _selectedBruTileMapSourceViewModel; }
		// Raises the change notification on every set, even for the same value.
		set
		{
			_selectedBruTileMapSourceViewModel = value;
			OnPropertyChanged("SelectedMapSource");
		}
	}

	/// <summary>
	/// A new RelayCommand is built on each read; delete is offered only when an entry is selected
	/// and its source is not enabled.
	/// </summary>
	public ICommand DeleteSelectedMapSourceCommand
	{
		get { return new RelayCommand(DeleteMapSource, CanDeleteMapSource); }
	}

    public ICommand AddHTTPMapSourceCommand
    {
        get { return new RelayCommand(o => AddBruTilteMapSource(BruTileMapTileSource.eBrutileMapSourceType.HTTP)); }
    }

    public ICommand AddWMTSMapSourceCommand
    {
        get { return new RelayCommand(o => AddBruTilteMapSource(BruTileMapTileSource.eBrutileMapSourceType.WMTS)); }
    }

	private void DeleteMapSource(object a)
	{
        bool res = true;
        bool? result = new DeleteMapSourceDialog
        {
            DataContext = new ViewModelBase(),
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        }.ShowDialog();

        // Comparing a bool? to true already rules out null, so the delete runs only on a true
        // dialog result; cancel or close leaves registry and list unchanged.
        if (result == res && result != null)
        {
            MapSourceRegistry.GetInstance().RemoveMapSource( SelectedMapSource?.BruTileMapTileSource);
            MapSources.Remove(SelectedMapSource);
        }
	}

    /// <summary>
    /// Picks the editor view model for the source type, passing the existing source when editing or
    /// null when adding; any other type yields null.
    /// </summary>
    private MapSourceEditorBase CreateBrutileMapSourceWindow(BruTileMapTileSource.eBrutileMapSourceType type, MapTileSourceLayer source)
    {
        switch(type)
        {
            case BruTileMapTileSource.eBrutileMapSourceType.WMTS:
                return (new WmtsSourceEditorViewModel(source?.BruTileMapTileSource));
            case BruTileMapTileSource.eBrutileMapSourceType.HTTP:
                return (new EditMapSourceViewModel(source?.BruTileMapTileSource));
            default:
                break;
        }

        return null;
    }

    private void AddBruTilteMapSource(BruTileMapTileSource.eBrutileMapSourceType type)
    {
        bool res = true;

        MapSourceEditorBase dataContext = CreateBrutileMapSourceWindow(type, null);

        bool? result = new MapSourceEditDialog
        {
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            DataContext = dataContext,

        }.ShowDialog();

        // Added only on a true dialog result with a created source, first to the registry and then
        // as a new layer at the end of the list.
        if (result == res && result != null && dataContext.NewMapSource != null)
        {
            MapSourceRegistry.GetInstance().AddMapSource(dataContext.NewMapSource);
            MapSources.Add(new MapTileSourceLayer(dataContext.NewMapSource));
        }
    }

    public ICommand EditMapSourceCommand
    {
        get { return new RelayCommand(o => EditBruTileMapSource(), CanEditBruTileMapSource); }
    }

    private void EditBruTileMapSource()
    {
        bool res = true;

        if (SelectedMapSource?.BruTileMapTileSource != null)
        {
            MapSourceEditorBase dataContext = CreateBrutileMapSourceWindow(SelectedMapSource.Type, SelectedMapSource);

            bool? result = new MapSourceEditDialog
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = dataContext,
            }.ShowDialog();

            if (result == res && result != null)
            {
                // The registry is updated before the reload so the rebuilt list reads the edited
                // source.
                MapSourceRegistry.GetInstance().ReplaceMapSource(dataContext.NewMapSource);
                this.ReloadMapSources();

                // The reload built fresh layer objects, so the old selection is not in the new
                // list; it is found again by matching cache ids, and becomes null if none matches.
                this.SelectedMapSource 
                    = MapSources.FirstOrDefault(r => r.BruTileMapTileSource.GetCacheId() == dataContext.NewMapSource.GetCacheId());

                MapSourceNotifier.RemoveMapTileFolder(dataContext.NewMapSource.GetCacheId());
            }
        }

        return;
    }

    private bool CanEditBruTileMapSource(object obj)
    {
        return (SelectedMapSource != null);
    }

    private bool CanDeleteMapSource(object arg)
    {
        return SelectedMapSource != null && !SelectedMapSource.BruTileMapTileSource.GetIsEnabled();
    }
}

/*
 * Creates or edits a WMTS tile map source. The constructor loads the saved server list. When
 * editing, it picks the server whose URL matches the source, fetches that server's layers and
 * reselects the matching layer. ReadWMTSLayers downloads the capabilities document, parses it and
 * keeps only Web Mercator layers in TileSources. While it runs, ConnectingToWMTS disables the
 * controls. ApplyChanges builds a new WmtsTileMapSource from the selected server and layer row.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BruTile;
using BruTile.Wmts;
using LorroZo.MapTiles;
using LorroZo.ViewModels.SettingsDialog;

namespace Views
{
    public sealed class WmtsSourceEditorViewModel : MapSourceEditorBase
    {
        /// <summary>
        /// One client is reused for every capabilities download made by this editor.
        /// </summary>
        private readonly HttpClient _client;
        private readonly ObservableCollection<TileSourceRow> _TileSources;

        public WmtsSourceEditorViewModel(BruTileMapTileSource mapSource)
        {
            _TileSources = new ObservableCollection<TileSourceRow>();
            _client = new HttpClient();

            // Load may return null; WMTSSources then creates an empty list when first read.
            var wmtsCollection = MapSourceSettings.Load();
            if (wmtsCollection != null)
                _WMTSSources = new ObservableCollection<SerializableWMTSServerDetails>(wmtsCollection.MapSources);

            if (mapSource != null)
            {
                this.EditMapSource = mapSource;
                this.FriendlyName = mapSource?.FriendlyName;
                // The method is async void, so the constructor returns before the layers arrive. A
                // source that is not a WmtsTileMapSource becomes null here, and nothing is
                // preselected.
                PopulateEditTileSource(mapSource as WmtsTileMapSource);
            }
        }

        public ObservableCollection<TileSourceRow> TileSources
        {
            get => _TileSources;
        }

        public override string WindowTitle => (EditMapSource == null ? "Add" : "Edit") + " Tile Source";

        private bool _NoValidWMTSLayers;
        public bool NoValidWMTSLayers
        {
            get => _NoValidWMTSLayers;
            set
            {
                _NoValidWMTSLayers = value;
                OnPropertyChanged();
            }
        }

        private async void PopulateEditTileSource(WmtsTileMapSource mapSource)
        {
            if (mapSource != null)
            {
                // The URL match uses exact, case-sensitive string equality.
                var wmtsServer = WMTSSources.FirstOrDefault(s => s.Url.Equals(mapSource.GetCapabilitiesUrl()));
                if (wmtsServer != null)
                {
                    SelectedWMTSServer = wmtsServer;

                    // ReadWMTSLayers first clears TileSources and SelectedTileSource, so the
                    // selection can only be restored after this await.
                    await ReadWMTSLayers();

                    // Both the layer name and the tile matrix set must match; a row with a null
                    // name never matches.
                    var wmtsLayerResult = TileSources.FirstOrDefault(s =>
                        s.LayerName?.Equals(mapSource.GetLayerName()) == true &&
                        s.TileMatrix?.Equals(mapSource.GetTileMatrixSetName()) == true);

                    if (wmtsLayerResult != null)
                    {
                        SelectedTileSource = wmtsLayerResult;
                    }

                    // The commit button's CanApplyChanges depends on SelectedTileSource, which changed
                    // outside a command, so WPF is asked to requery.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        protected override bool CanApplyChanges()
        {
            return SelectedTileSource != null;
        }

        protected override void ApplyChanges()
        {
            if (SelectedTileSource != null)
            {
                var newMapSource = new WmtsTileMapSource(FriendlyName, SelectedWMTSServer?.Url, SelectedTileSource.LayerName, SelectedTileSource.TileMatrix);
                // Editing keeps the old source's cache id; a new source gets a fresh GUID string.
                newMapSource.SetCacheId(EditMapSource == null ? Guid.NewGuid().ToString() : EditMapSource.GetCacheId());
                NewMapSource = newMapSource;
            }

            // The base step runs even when no row is selected, and in that case NewMapSource is
            // not set here.
            base.ApplyChanges();
        }

        private bool IsValidMapTile(ITileSource tileSource)
        {
            // "EPSG:" is lowered to "epsg:" before parsing. For example, "EPSG:900913" gives
            // identifier "900913". That becomes srid 3857 and is accepted, while "EPSG:4326" is
            // rejected.
            if (CrsIdentifier.TryParse(tileSource?.Schema.Srs.Replace("EPSG:", "epsg:"), out CrsIdentifier crs))
            {
                if (!int.TryParse(crs.Identifier, out int srid))
                    return false;
                // 900913 is the older unofficial code for the same Web Mercator projection, so it
                // is treated as 3857.
                if (srid == 900913)
                    srid = 3857;
                return srid == 3857;
            }
            else
                return false;
        }

        private ObservableCollection<SerializableWMTSServerDetails> _WMTSSources;
        public ObservableCollection<SerializableWMTSServerDetails> WMTSSources => _WMTSSources ?? (_WMTSSources = new ObservableCollection<SerializableWMTSServerDetails>());

        private SerializableWMTSServerDetails _SelectedWMTSServer;
        public SerializableWMTSServerDetails SelectedWMTSServer
        {
            get => _SelectedWMTSServer;
            set
            {
                _SelectedWMTSServer = value;
                OnPropertyChanged();
            }
        }

        private TileSourceRow _SelectedTileSource;
        public TileSourceRow SelectedTileSource
        {
            get => _SelectedTileSource;
            set
            {
                _SelectedTileSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand.
        /// </summary>
        public ICommand AddWMTSServerCommand => new RelayCommand((a) => AddWMTSSource());

        private void AddWMTSSource()
        {
            var viewModel = new WmtsSourceLoader();
            var dlg = new AddWmtsServerDialog
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = viewModel
            };

            var res = dlg.ShowDialog();

            // The server is kept only when the dialog returns OK and the loader produced tile
            // sources.
            if (res == true && viewModel.TileSources != null)
            {
                var source = new SerializableWMTSServerDetails()
                {
                    FriendlyName = viewModel.FriendlyName,
                    Url = viewModel.URL
                };
                WMTSSources.Add(source);
                SelectedWMTSServer = source;
                // The whole list is saved, not just the added server.
                var marsUserMapSources = new SerializableWMTSServerDetailsCollection { MapSources = WMTSSources.ToList() };
                MapSourceSettings.Save(marsUserMapSources);
                // The task is not awaited; errors are reported inside ReadWMTSLayers.
                var task = ReadWMTSLayers();
            }
        }

        private bool _enableControls = true;
        public bool EnableControls
        {
            get => _enableControls;
            set
            {
                _enableControls = value;
                OnPropertyChanged();
            }
        }

        private bool _connectingToWMTS = false;
        public bool ConnectingToWMTS
        {
            get => _connectingToWMTS;
            set 
            { 
                _connectingToWMTS = value;
                EnableControls = !value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The command can run only while a server is selected.
        /// </summary>
        public ICommand ConnectCommand => new RelayCommand(
                a => { var task = ReadWMTSLayers(); },
                a => SelectedWMTSServer != null);

        private async Task ReadWMTSLayers()
        {
            try
            {
                NoValidWMTSLayers = false;
                ConnectingToWMTS = true;

                // Old layers are cleared before the request, so they are gone even if the fetch
                // fails.
                TileSources.Clear();
                SelectedTileSource = null;

                // With no server selected the URL is null; that, or a failed request, throws and
                // ends in the catch block.
                using (var stream = await _client.GetStreamAsync(SelectedWMTSServer?.Url))
                {
                        if (stream != null)
                        {
                            // Only layers that pass IsValidMapTile become rows.
                            foreach (var tileSource in WmtsParser.Parse(stream)
                                .Where(IsValidMapTile))
                            {
                                TileSources.Add(new TileSourceRow(tileSource));
                            }
                        }
                }
            }
            catch (Exception exc)
            {
                ExceptionReporter.ReportException(exc);
            }
            finally
            {
                ConnectingToWMTS = false;
                // This runs after errors as well, so an empty list after any failure also sets
                // NoValidWMTSLayers.
                if (TileSources.Count == 0)
                    NoValidWMTSLayers = true;
            }
        }
    }
}

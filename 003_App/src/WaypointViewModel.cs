/*
 * Wraps a Waypoint for WPF binding. It relays changes from the model, from its notes and images
 * collections, from the owning editor view model and from a global event hub, raising them as the
 * display properties that depend on each source. It builds a fresh context menu each time one is
 * requested, and nested ICommand types change the symbol or copy or move the waypoint to another
 * collection. Symbol changes and collection moves go through action objects rather than direct
 * field writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroZo.Models;
using static LorroZo.Models.WaypointSymbol;
using Views;

public sealed class WaypointViewModel : ViewModelBase2, IMenuProvider
{
    #region Init

    public WaypointViewModel(Waypoint waypoint, WaypointsEditorViewModel wpCollectionViewModel)
    {
        Model = waypoint;
        WaypointCollectionViewModel = wpCollectionViewModel;
        // The listeners are kept in readonly fields because the WPF weak event managers hold them
        // only weakly; a listener held only in a local could be collected, and notifications would
        // stop.
        _wpcPropertyChangedWeakEventListener = new WeakEventListener<PropertyChangedEventArgs>(wpc_PropertyChanged);
        // Passing an empty property name subscribes to changes of every property on the source.
        PropertyChangedEventManager.AddListener(WaypointCollectionViewModel, _wpcPropertyChangedWeakEventListener, string.Empty);
        
        _propertyChangedWeakEventListener = new WeakEventListener<PropertyChangedEventArgs>(Model_PropertyChanged);
        PropertyChangedEventManager.AddListener(Model, _propertyChangedWeakEventListener, string.Empty);
        
        _collectionChangedWeakEventListener = new WeakEventListener<NotifyCollectionChangedEventArgs>(collectionChanged);
        // A single listener serves both the Notes and the Images collections, because either
        // change affects the same note and image properties.
        CollectionChangedEventManager.AddListener(Model.Notes, _collectionChangedWeakEventListener);
        CollectionChangedEventManager.AddListener(Model.Images, _collectionChangedWeakEventListener);
        
        _globalEventWeakEventListener = new WeakEventListener<EventArgs>(globalEventRaised);
        GlobalEventHub.Register2(_globalEventWeakEventListener);
    }

    /// <summary>
    /// Any global event re-raises the formatted coordinate and depth strings, since their text
    /// comes from formatter calls made at each get.
    /// </summary>
    private void globalEventRaised(object o, EventArgs eventArgs)
    {
        OnPropertyChanged("LatitudeString");
        OnPropertyChanged("LatitudeLongitude");
        OnPropertyChanged("LongitudeString");
        OnPropertyChanged("LatitudeLongitude");
        OnPropertyChanged("DepthString");
    }

    private void collectionChanged(object o, EventArgs eventArgs)
    {
        OnPropertyChanged("NumNotesString");
        OnPropertyChanged("HasNotes");
        OnPropertyChanged("HasImages");
    }

    /// <summary>
    /// Model property names are mapped to the view-model properties derived from them; names not
    /// listed here, such as depth or time, raise nothing.
    /// </summary>
    private void Model_PropertyChanged(object o, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "Latitude":
                OnPropertyChanged("LatitudeString");
                OnPropertyChanged("LatitudeLongitude");
                break;
            case "Longitude":
                OnPropertyChanged("LongitudeString");
                OnPropertyChanged("LatitudeLongitude");
                break;
            case "Name":
                OnPropertyChanged("Name");
                break;
            // WaypointImageSmall depends on Symbol, so it is raised together with it.
            case "Symbol":
                OnPropertyChanged("Symbol");
                OnPropertyChanged("WaypointImageSmall");
                break;
        }
    }

    /// <summary>
    /// Changes on the owning editor view model are forwarded. ColourID also refreshes
    /// WaypointImageSmall, because the icon is looked up by collection colour.
    /// </summary>
    private void wpc_PropertyChanged(object o, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "ColourID":
                OnPropertyChanged("ColourID");
                OnPropertyChanged("WaypointImageSmall");
                break;
            case "Waypoints":
                OnPropertyChanged("Waypoints");
                break;
            case "Model":
                OnPropertyChanged("Model");
                break;
        }
    }

    #endregion

    #region Menu

    /// <summary>
    /// Builds a new list on every call, so the Icon, Copy To and Move To entries reflect the
    /// current symbols, colours and workspace collections.
    /// </summary>
    public IEnumerable<Object> ProvideMenuItems()
    {
        var menuItems = new List<Object>();

        menuItems.Add(new MenuItem()
        {
            Header = "Edit Waypoint",
            Command = new RelayCommand((a) => ShowEditDialog()),
            Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Help.png")),
                    Height = 16, Width = 16
                }
        });
        menuItems.Add(new MenuItem()
        {
            Header = "Delete Waypoint",
            Command = DeleteWaypointCommand,
                Icon = new Image()
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Delete Icons/DeleteX16.png")),
                    Height = 16, Width = 16
                }
        });
        menuItems.Add(new Separator());
        var waypointSymbolsMenu = new MenuItem(){Header = "Icon"};
        // One entry is made for each eWaypointSymbolId value, drawn in the current collection's
        // colour, and each entry sets Symbol through SymbolCommand.
        foreach (eWaypointSymbolId symbol in Enum.GetValues(typeof(eWaypointSymbolId)))
        {
            IconSet icon = WaypointIconCache.FindSymbolImage(WaypointCollectionViewModel.Model.ColourID, symbol);
            waypointSymbolsMenu.Items.Add(new MenuItem()
            {
                Background = new SolidColorBrush(){Color = Colors.White, Opacity = 0.7},
                Width = 25,
                Command = new SymbolCommand(this, symbol),
                Icon = new Image(){Source = icon.GetStandardIcon(), Height = 16, Width = 16}
            });
        }
        
        menuItems.Add(waypointSymbolsMenu);
        
        var copyToMenu = new MenuItem
        {
            Header = "Copy To",
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Copy16.png")),
                Height = 16, Width = 16
            },
        };
        // A null target collection makes the command prompt for a new collection when it runs.
        copyToMenu.Items.Add(new MenuItem()
        {
            Header = "New Collection",
            Command = new CopyToCollectionCommand(this, null),
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/NewWaypointCollection16.png")),
                Height = 16, Width = 16
            }
        });
        // Every workspace waypoint collection except the current one is offered as a target, and
        // its PushPin icon is shown in that collection's colour.
        foreach (WaypointCollection wpc in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
        {
            if (wpc != WaypointCollectionViewModel.Model)
            {
                copyToMenu.Items.Add(new MenuItem()
                {
                    Header = wpc.Name, Command = new CopyToCollectionCommand(this, wpc),
                    Icon = new Image(){Source = WaypointIconCache.FindSymbolImage(wpc.ColourID, eWaypointSymbolId.PushPin).GetStandardIcon(), Height = 16, Width = 16}
                });
            }
        }      
        menuItems.Add(copyToMenu);
        
        var moveToMenu = new MenuItem
        {
            Header = "Move To",
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/Waypoint.png")),
                Height = 16, Width = 16
            },
        };
        moveToMenu.Items.Add(new MenuItem()
        {
            Header = "New Collection",
            Command = new MoveToCollectionCommand(this, null),
            Icon = new Image()
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/NewWaypointCollection16.png")),
                Height = 16, Width = 16
            }
        });
        // The Move To list is built the same way as Copy To, with the current collection left out.
        foreach (WaypointCollection wpc in WorkspaceManager.Instance.WorkspaceAssets[typeof(WaypointCollection)])
        {
            if (wpc != WaypointCollectionViewModel.Model)
            {
                moveToMenu.Items.Add(new MenuItem()
                {
                    Header = wpc.Name, Command = new MoveToCollectionCommand(this, wpc),
                    Icon = new Image(){Source = WaypointIconCache.FindSymbolImage(wpc.ColourID, eWaypointSymbolId.PushPin).GetStandardIcon(), Height = 16, Width = 16}
                });

            }
        }      
        menuItems.Add(moveToMenu);
        menuItems.Add(new Separator());
        // Reading ImagesCollectionViewModel here creates it if needed. The entry is disabled when
        // it reports no assets, and its icon is dimmed to 0.5 when the model has no images.
        menuItems.Add(new MenuItem
        {
            Header = "View Images",
            Command  = new RelayCommand((a)=>{((Application.Current.MainWindow as MainWindow2)).ShowImages(this);}),
            Icon = new Image
            {
                Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Icons/ImageButton.png")),
                Height = 16, Width = 16, Opacity = HasImages ? 1 : 0.5
            },
            IsEnabled = ImagesCollectionViewModel.NumberOfAssets > 0
        });

        return menuItems;
    }

    #endregion

    #region Public Properties
    
    public Waypoint Model { get; internal set; }
    public WaypointsEditorViewModel WaypointCollectionViewModel { get; internal set; }
    readonly WeakEventListener<PropertyChangedEventArgs> _wpcPropertyChangedWeakEventListener;
    readonly WeakEventListener<PropertyChangedEventArgs> _propertyChangedWeakEventListener;
    readonly WeakEventListener<NotifyCollectionChangedEventArgs> _collectionChangedWeakEventListener;
    readonly WeakEventListener<EventArgs> _globalEventWeakEventListener;
    WaypointAssetViewModel _imagesCollectionViewModel; 
    /// <summary>
    /// Created on first access from the model and its Images collection, then reused.
    /// </summary>
    public WaypointAssetViewModel ImagesCollectionViewModel => _imagesCollectionViewModel ?? (_imagesCollectionViewModel = new App.Commands.ImageImportPage(Model, Model.Images));
    
    /// <summary>
    /// Each get builds a new ContextMenu from ProvideMenuItems, so a binding that reads it again
    /// gets fresh entries.
    /// </summary>
    public ContextMenu ContextMenu 
    { 
        get 
        {
            var menu = new ContextMenu();
            foreach (var o in ProvideMenuItems())
            {
                menu.Items.Add(o);    
            }
            return menu;
        } 
    }

    /// <summary>
    /// The getter always returns false. Setting any value opens the images window for this waypoint
    /// and raises WaypointImage and ImagePath.
    /// </summary>
    public bool ShowWaypointImagePopup 
    {
        get { return false; }
        set
        {
            ((Application.Current.MainWindow as MainWindow2)).ShowImages(this);
            OnPropertyChanged("WaypointImage");
            OnPropertyChanged("ImagePath");
        }
    }
    
    public Object ImageTooltip
    {
        get
        {
            // Only the first image is used for the tooltip preview; a waypoint without images
            // returns null, so no tooltip is shown.
            if (Model.Images.Count>0)
            {
                return new Image{Source = (Model.Images[0] as PhotoItem).ImagePreview};
            }
            return null;
        }
    }
    
    /// <summary>
    /// The note count shows as a number, or as "No" when there are no notes. The image part is
    /// empty when there is exactly one image.
    /// </summary>
    public string NumNotesString
        => (Model.Notes.Count > 0 ? Model.Notes.Count.ToString() : "No") + " Notes\nand " + (Model.Images.Count == 1 ? string.Empty : " Images");

    /// <summary>
    /// The icon depends on both the collection colour and Symbol, which is why ColourID and Symbol
    /// changes both raise this property.
    /// </summary>
    public ImageSource WaypointImageSmall => WaypointIconCache.FindSymbolImage(WaypointCollectionViewModel.Model.ColourID, Symbol).GetHighlightIcon();
    public bool HasImages => Model.Images.Count > 0;
    public bool HasNotes => Model.Notes.Count > 0;

    public eWaypointSymbolId Symbol
    {
        get { return Model.Symbol; }
        set
        {
            // The action is constructed while the model still holds the old symbol, and it is
            // invoked only after the new value has been assigned.
            var action = new UpdateWaypointAction(WaypointCollectionViewModel.Model, Model, "Change Waypoint Icon");
            Model.Symbol = value;
            action.getExecute().Invoke();
        }
    }

    public int ColourID => WaypointCollectionViewModel.ColourID;

    public string Name
    {
        get { return Model.Name; }
        // The setter writes only to the model; the change comes back through
        // Model_PropertyChanged, which raises Name.
        set { Model.Name = value; }
    }

    public string LatitudeLongitude => LatitudeString + ", " + LongitudeString;

    public string LatitudeString => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Latitude, Model.Latitude);

    public string LongitudeString => CoordinateFormatter.FormatCoordinate(CoordinateFormatter.CoordinateAxis.Longitude, Model.Longitude);

    /// <summary>
    /// Converts the model time into display time using the time zone of the waypoint's own
    /// collection.
    /// </summary>
    public DateTime TimeLocalUtc => DepthUnitConverter.ToDisplayTime(Time, Model.WaypointCollection.TimeZone);

    public DateTimeOffset Time => Model.Time;

    public double Depth => Model.Depth_cm;

    /// <summary>
    /// Formats the model's depth, which is read from Depth_cm.
    /// </summary>
    public string DepthString => DepthUnitConverter.FormatDepth(Depth, null, true);

    /// <summary>
    /// A new RelayCommand is created on each get; it asks the owning editor to delete this
    /// waypoint, just as RemoveWaypoint does.
    /// </summary>
    public ICommand DeleteWaypointCommand => new RelayCommand((a) => { WaypointCollectionViewModel.DeleteWaypoint(this); });

    #endregion

    #region Actions

    public void RemoveWaypoint()
    {
        WaypointCollectionViewModel.DeleteWaypoint(this);
    }

    /// <summary>
    /// Opens a modal editor over the model, centred on the main window. The main window is marked
    /// busy before ShowDialog, which blocks until the dialog closes, and EndBusy runs after that.
    /// </summary>
    public void ShowEditDialog()
    {
        var dialog = new WaypointDialogWindow();
        dialog.DataContext = new WaypointEditor(Model);
        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        dialog.Owner = Application.Current.MainWindow;
        (Application.Current.MainWindow as MainWindow2).BeginBusy();
        dialog.ShowDialog();
        (Application.Current.MainWindow as MainWindow2).EndBusy();
    }

    #endregion

    #region Behaviours

    /// <summary>
    /// Sets Symbol through the view model, so the change takes the same action path as the setter.
    /// CanExecute is always true, and CanExecuteChanged is never raised.
    /// </summary>
    internal sealed class SymbolCommand : ICommand
    {
        private readonly eWaypointSymbolId _symbolid;
        private readonly WaypointViewModel _waypointViewModel;

        public SymbolCommand(WaypointViewModel waypointViewModel, eWaypointSymbolId symbolid)
        {
            _waypointViewModel = waypointViewModel;
            _symbolid = symbolid;
        }
        public void Execute(object parameter)
            => _waypointViewModel.Symbol = _symbolid;

        public bool CanExecute(object parameter) { return true; }
        public event EventHandler CanExecuteChanged;
    }

    /// <summary>
    /// Captures the model when the menu is built. A null target prompts for a new collection, and a
    /// null prompt result does nothing. The collection receives a clone, so the original waypoint
    /// stays where it is.
    /// </summary>
    internal sealed class CopyToCollectionCommand : ICommand
    {
        private readonly Waypoint _waypoint;
        private readonly WaypointCollection _wpc;

        internal CopyToCollectionCommand(WaypointViewModel viewModel, WaypointCollection selectedWaypointCollection)
        {
            _waypoint = viewModel.Model;
            _wpc = selectedWaypointCollection;
        }

        public void Execute(object parameter)
        {
            if (_wpc == null)
            {
                var wpc = WaypointCollectionCommand.PromptNewWaypointCollection();
                if (wpc != null) new AddWaypointCommand(wpc, _waypoint.Clone() as Waypoint).getExecute().Invoke();
            }
            else
            {
                new AddWaypointCommand(_wpc, _waypoint.Clone() as Waypoint).getExecute().Invoke();                    
            }
        }

        public bool CanExecute(object parameter) { return true; }
        public event EventHandler CanExecuteChanged;
    }

    /// <summary>
    /// Moves the waypoint itself, not a copy, by assigning it to the chosen collection. A null
    /// target prompts for a new collection, and cancelling the prompt does nothing.
    /// </summary>
    internal sealed class MoveToCollectionCommand : ICommand
    {
        private readonly Waypoint _waypoint;
        private WaypointCollection _originalWPC;
        private readonly WaypointCollection _wpc;

        internal MoveToCollectionCommand(WaypointViewModel viewModel, WaypointCollection selectedWaypointCollection)
        {
            _waypoint = viewModel.Model;
            _originalWPC = _waypoint.WaypointCollection;
            _wpc = selectedWaypointCollection;
        }

        public void Execute(object parameter)
        {
            if (_wpc == null)
            {
                var wpc = WaypointCollectionCommand.PromptNewWaypointCollection();
                if (wpc != null) new AssignCollectionAction(wpc, _waypoint).getExecute().Invoke();
            }
            else
            {
                new AssignCollectionAction(_wpc, _waypoint).getExecute().Invoke();                    
            }
        }
        
        public bool CanExecute(object parameter) { return true; }
        public event EventHandler CanExecuteChanged;
    }

    #endregion
}

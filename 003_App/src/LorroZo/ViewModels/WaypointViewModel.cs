/*
 * Wraps one Waypoint model for WPF binding and supplies its map context menu and commands. Values
 * shown on screen are read live from the model, from the owning WaypointsEditorViewModel, or from
 * the CoordinateFormatter and DepthDisplayConverter helpers. The constructor subscribes weakly to
 * the model, its Notes and Images collections, the owning editor and the EventHub. Each handler
 * then raises change notifications for the bindable properties that derive from what changed. The
 * context menu is rebuilt on every read, so it reflects the current symbol colour and the
 * workspace's collection list. The nested commands change the symbol, or move or copy the waypoint
 * into another collection.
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
using App.Commands;
using LorroZo.Models;

namespace LorroZo.ViewModels
{
    public class WaypointViewModel : ViewModelBase3, IDisplayable
    {
        /// <summary>
        /// Backing field for ImagesCollectionViewModel; stays null until that property is first
        /// read.
        /// </summary>
        private WaypointAssetViewModel imagesCollectionViewModel;
        /// <summary>
        /// The listener objects are kept in fields so they live as long as this view model, because
        /// the WPF weak event managers hold them only by weak reference.
        /// </summary>
        private readonly WeakEventListener<PropertyChangedEventArgs> observableObject_PropertyChangedEventWeakEventListener;
        private readonly WeakEventListener<PropertyChangedEventArgs> waypointCollection_PropertyChangedEventWeakEventListener;
        private readonly WeakEventListener<NotifyCollectionChangedEventArgs> imageCollection_CollectionChangedEventWeakEventListener;
        private readonly WeakEventListener<EventArgs> eventHub_ChangedEventWeakEventListener;

        public WaypointViewModel(Waypoint model, WaypointsEditorViewModel waypoint_collection)
        {
            Model = model;
            WaypointCollectionViewModel = waypoint_collection;
            // listen for specific property change events
            observableObject_PropertyChangedEventWeakEventListener =
                new WeakEventListener<PropertyChangedEventArgs>(WaypointCollectionViewModel_PropertyChanged);
            // Passing string.Empty as the property name subscribes to every property change of the
            // editor; the handler filters by name.
            PropertyChangedEventManager.AddListener(WaypointCollectionViewModel, observableObject_PropertyChangedEventWeakEventListener, string.Empty);
            waypointCollection_PropertyChangedEventWeakEventListener =
                new WeakEventListener<PropertyChangedEventArgs>(ObservableObject_PropertyChangedEventHandler);
            PropertyChangedEventManager.AddListener(Model, waypointCollection_PropertyChangedEventWeakEventListener, string.Empty);
            imageCollection_CollectionChangedEventWeakEventListener =
                new WeakEventListener<NotifyCollectionChangedEventArgs>(ImageCollectionViewModel_CollectionChangedEventHandler);
            // Notes and Images share one listener, since a change in either affects the
            // note/picture summary and the Has flags.
            CollectionChangedEventManager.AddListener(Model.Notes, imageCollection_CollectionChangedEventWeakEventListener);
            CollectionChangedEventManager.AddListener(Model.Images, imageCollection_CollectionChangedEventWeakEventListener);
            eventHub_ChangedEventWeakEventListener =
                new WeakEventListener<EventArgs>(EventHub_ChangedEventHandler);
            // EventHub changes can alter how coordinates and depth are formatted (units or display
            // settings), so every formatted string is re-announced.
            EventHub.AddListener(eventHub_ChangedEventWeakEventListener);
        }

        private void EventHub_ChangedEventHandler(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(LatitudeString));
            OnPropertyChanged(nameof(LatitudeLongitude));
            OnPropertyChanged(nameof(LongitudeString));
            OnPropertyChanged(nameof(LatitudeLongitude));
            OnPropertyChanged(nameof(DepthString));
        }

        /// <summary>
        /// Re-raises the properties built from the Notes and Images counts whenever either
        /// collection adds, removes or resets items.
        /// </summary>
        private void ImageCollectionViewModel_CollectionChangedEventHandler(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(NumNotesString));
            OnPropertyChanged(nameof(HasImages));
            OnPropertyChanged(nameof(HasNotes));
        }

        /// <summary>
        /// Maps a model property name to the view-model properties that depend on it; names not
        /// listed here raise nothing.
        /// </summary>
        private void ObservableObject_PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Latitude":
                    OnPropertyChanged(nameof(LatitudeString));
                    OnPropertyChanged(nameof(LatitudeLongitude));
                    break;
                case "Longitude":
                    OnPropertyChanged(nameof(LongitudeString));
                    OnPropertyChanged(nameof(LatitudeLongitude));
                    break;
                case "Name":
                    OnPropertyChanged(nameof(Name));
                    break;
                case "Symbol":
                    OnPropertyChanged(nameof(Symbol));
                    // WaypointImageSmall is drawn from the symbol and the collection colour, so a
                    // symbol change must refresh the bitmap as well.
                    OnPropertyChanged("WaypointImageSmall");
                    break;
            }
        }

        /// <summary>
        /// Relays display settings from the owning editor, which every waypoint in the collection
        /// shares, to bindings on this waypoint.
        /// </summary>
        private void WaypointCollectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ColourID":
                    OnPropertyChanged(nameof(ColourID));
                    // A new collection colour changes the waypoint bitmap, so WaypointImageSmall
                    // is raised alongside ColourID.
                    OnPropertyChanged("WaypointImageSmall");
                    break;
                case "ShowLabels":
                    OnPropertyChanged(nameof(ShowLabels));
                    break;
                case "PinSize":
                    OnPropertyChanged(nameof(PinSize));
                    break;
            }
        }

        public Waypoint Model { get; internal set; }

        public WaypointsEditorViewModel WaypointCollectionViewModel { get; internal set; }

        public WaypointAssetViewModel ImagesCollectionViewModel
        {
            // Created lazily on first read and cached, so the image page is built only for
            // waypoints whose images are actually requested.
            get { return imagesCollectionViewModel ?? (imagesCollectionViewModel = new ImageImportPage(Model, Model.Images)); }
        }

        public ContextMenu ContextMenu
        {
            // Builds a fresh ContextMenu on each read, so its symbol icons and target collection
            // list match the state at the moment the menu opens.
            get
            {
                var contextMenu = new ContextMenu() { Background = new SolidColorBrush() { Color = Colors.White, Opacity = 0.7 }, HasDropShadow = false };
                foreach (var item in ProvideMenuItems(contextMenu))
                {
                    contextMenu.Items.Add(item);
                }
                return contextMenu;
            }
        }

        /// <summary>
        /// Acts as a trigger for bindings: the getter always reports false, and any assigned value
        /// opens the image view for this waypoint on the main window.
        /// </summary>
        public bool ShowWaypointImagePopup
        {
            get { return false; }
            set
            {
                (Application.Current.MainWindow as MainWindow2).ShowImages(this);
                OnPropertyChanged("ReefImagePopupDescription");
                OnPropertyChanged("ReefImagePopupImage");
            }
        }

        public object ImageTooltip
        {
            get
            {
                // Returns an Image only when at least one image exists; null leaves the tooltip
                // empty. The first entry is cast to WaypointImage to read its preview.
                if (Model.Images.Count > 0)
                {
                    var image = new Image();
                    image.Source = (Model.Images[0] as WaypointImage).ImagePreview;
                    return image;
                }
                return null;
            }
        }

        // shows the Notes and extra images as text.
        public string NumNotesString
        {
            get
            {
                // For example, 3 notes and 1 image give "  (Notes: 3  Pictures)", and 0 notes with
                // 2 images give "  (Notes: None + Pictures)". The "+" appears whenever the image
                // count is not exactly one.
                return string.Format("  (Notes: {0} {1} Pictures)",
                                     Model.Notes.Count > 0 ? Model.Notes.Count.ToString() : "None",
                                     Model.Images.Count == 1 ? string.Empty : "+");
            }
        }

        // shows the image the user selected
        public ImageSource WaypointImageSmall => PaletteColors.WaypointBitmap(WaypointCollectionViewModel.Model.ColourID, Symbol).Convert();
        public bool HasImages => Model.Images.Count > 0;
        public bool HasNotes => Model.Notes.Count > 0;

        #region Public Properties

        /// <summary>
        /// The setter changes the model through the undo tracker, so symbol changes made from the
        /// menu or a binding can be undone.
        /// </summary>
        public WaypointSymbol.eWaypointSymbolId Symbol
        {
            get { return Model.Symbol; }
            set
            {
                // The tracker is constructed before the assignment, while the model still holds
                // the previous symbol, and executed after it.
                var tracker = new SymbolChangeTracker(WaypointCollectionViewModel.Model, Model, "Change Waypoint Symbol");
                Model.Symbol = value;
                tracker.Execute();
            }
        }

        /// <summary>
        /// ColourID, ShowLabels and PinSize belong to the owning collection editor. Their change
        /// notifications come from WaypointCollectionViewModel_PropertyChanged.
        /// </summary>
        public int ColourID => WaypointCollectionViewModel.ColourID;

        public bool ShowLabels => WaypointCollectionViewModel.ShowLabels;

        public IconSize PinSize => WaypointCollectionViewModel.PinSize;

        public override string Name
        {
            get { return Model.Name; }
            set { Model.Name = value; }
        }

        /// <summary>
        /// Built from the two formatted coordinate strings, so it has to be re-raised whenever
        /// either latitude or longitude changes.
        /// </summary>
        public string LatitudeLongitude
        {
            get { return string.Format("Lat: {0} , Lon: {1}", LatitudeString, LongitudeString); }
        }

        public string LatitudeString
        {
            // CoordinateFormat.Undefined is passed rather than a fixed format, so the formatter
            // chooses how the value is written.
            get { return CoordinateFormatter.Format(CoordinateFormatter.CoordinateAxis.Latitude, Model.Latitude, CoordinateFormat.Undefined); }
        }

        public string LongitudeString
        {
            get { return CoordinateFormatter.Format(CoordinateFormatter.CoordinateAxis.Longitude, Model.Longitude, CoordinateFormat.Undefined); }
        }

        /// <summary>
        /// Converts the model's timestamp using the time zone stored on the waypoint's collection.
        /// </summary>
        public DateTime TimeLocalUtc => DepthDisplayConverter.ConvertWorldTimeTo(Time, Model.WaypointCollection.TimeZone);

        public DateTimeOffset Time => Model.Time;

        public double Depth => Model.Depth_cm;

        /// <summary>
        /// Depth is held in centimetres; the converter turns it into display text, with
        /// eDepthUnitsSetting.Undefined left for the converter to resolve.
        /// </summary>
        public string DepthString => DepthDisplayConverter.ToDepthString(Depth, true, eDepthUnitsSetting.Undefined);

        #endregion

        #region Mouse/Keyboard Commands

        public ICommand DeleteWaypointCommand
        {
            // A new RelayCommand is returned on each read. It asks the owning editor to remove
            // this waypoint.
            get { return new RelayCommand(c => WaypointCollectionViewModel.Delete(this)); }
        }

        #endregion

        #region Public Methods

        public void ZoomTo()
        {
            // Delegates to the owning editor, which handles map navigation for its waypoints.
            WaypointCollectionViewModel.ZoomTo(this);
        }

        /// <summary>
        /// Opens a modal editor bound to a WaypointDetailsViewModel for the same model. The main
        /// window is marked busy for as long as the dialog is open.
        /// </summary>
        public void ShowWaypointQuickEditDialog()
        {
            WaypointQuickEditDialog waypointWindow = new WaypointQuickEditDialog();
            waypointWindow.DataContext = new WaypointDetailsViewModel(Model);
            waypointWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            waypointWindow.Owner = Application.Current.MainWindow;
            (Application.Current.MainWindow as MainWindow2).BeginBusy();
            // ShowDialog blocks until the dialog closes, so EndBusy runs only after editing has
            // finished.
            waypointWindow.ShowDialog();
            (Application.Current.MainWindow as MainWindow2).EndBusy();
        }

        #endregion

        #region ContextMenu

        /// <summary>
        /// Returns the items in display order: Edit, Delete, Zoom, the symbol picker, the move and
        /// copy submenus, and Images, grouped by separators.
        /// </summary>
        public IEnumerable<object> ProvideMenuItems(ContextMenu context_menu)
        {
            var menu = new List<object>();

            menu.Add(new MenuItem
            {
                Header = "Edit",
                Command = new RelayCommand(c => ShowWaypointQuickEditDialog()),
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Edit.png")), Height = 16, Width = 16 }
            });

            menu.Add(new MenuItem
            {
                Header = "Delete",
                Command = DeleteWaypointCommand,
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Delete.png")), Height = 16, Width = 16 },
            });

            menu.Add(new Separator());

            menu.Add(new MenuItem()
            {
                Header = "Zoom",
                Command = new RelayCommand(c => ZoomTo()),
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Zoom.png")), Height = 16, Width = 16 }
            });

            menu.Add(new Separator());
            var movesymbol = new MenuItem() { Header = "Change Symbol" };
            // Adds one entry per value of the symbol enum. Each entry is drawn in the current
            // collection colour and runs a SetSymbolCommand for that symbol.
            foreach (WaypointSymbol.eWaypointSymbolId id in Enum.GetValues(typeof(WaypointSymbol.eWaypointSymbolId)))
            {
                var symbol = PaletteColors.WaypointBitmap(WaypointCollectionViewModel.Model.ColourID, id);
                movesymbol.Items.Add(new MenuItem()
                {
                    Background = new SolidColorBrush() { Color = Colors.White, Opacity = 0.7 },
                    Width = 25,
                    Command = new SetSymbolCommand(this, id),
                    Icon = new Image() { Source = symbol.Origin(), Height = 16, Width = 16 }
                });
            }
            menu.Add(movesymbol);

            var moveAssetMenu = new MenuItem() { Header = "Move To Waypoint Collection", Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/MoveAsset.png")), Height = 16, Width = 16 } };
            // The entry with a null target collection tells MoveToCollectionCommand to create a
            // new collection when it runs.
            moveAssetMenu.Items.Add(new MenuItem { Header = "New Waypoint Collection", Command = new MoveToCollectionCommand(this, null), Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/NewAsset.png")), Height = 16, Width = 16 } });
            foreach (Models.WaypointCollection collection in WorkspaceManager.Instance.WorkspaceAssets[typeof(Models.WaypointCollection)])
            {
                // Skips the collection that already holds this waypoint, so it cannot be moved
                // into itself.
                if (collection == WaypointCollectionViewModel.Model) continue;
                moveAssetMenu.Items.Add(new MenuItem { Header = collection.Name, Command = new MoveToCollectionCommand(this, collection), Icon = new Image() { Source = PaletteColors.WaypointBitmap(collection.ColourID, WaypointSymbol.eWaypointSymbolId.PushPin).Origin(), Height = 16, Width = 16 } });
            }
            menu.Add(moveAssetMenu);

            var addAssetMenu = new MenuItem() { Header = "Add To Waypoint Collection", Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/CopyAsset.png")), Height = 16, Width = 16 } };
            // Mirrors the move submenu but uses CopyToCollectionCommand, so the waypoint stays in
            // its current collection.
            addAssetMenu.Items.Add(new MenuItem { Header = "New Waypoint Collection", Command = new CopyToCollectionCommand(this, null), Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/NewAsset.png")), Height = 16, Width = 16 } });
            foreach (Models.WaypointCollection collection in WorkspaceManager.Instance.WorkspaceAssets[typeof(Models.WaypointCollection)])
            {
                // The current collection is left out of the copy targets as well.
                if (collection == WaypointCollectionViewModel.Model) continue;
                addAssetMenu.Items.Add(new MenuItem { Header = collection.Name, Command = new CopyToCollectionCommand(this, collection), Icon = new Image() { Source = PaletteColors.WaypointBitmap(collection.ColourID, WaypointSymbol.eWaypointSymbolId.PushPin).Origin(), Height = 16, Width = 16 } });
            }
            menu.Add(addAssetMenu);

            menu.Add(new Separator());

            // Images opens the main window's image view. It is greyed out through its opacity when
            // the model has no images, and disabled when the image page holds no assets.
            menu.Add(new MenuItem()
            {
                Header = "Images",
                Command = new RelayCommand(c => (Application.Current.MainWindow as MainWindow2).ShowImages(this)),
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/LorroZo;component/Resources/Pic.png")), Height = 16, Width = 16, Opacity = HasImages ? 1 : 0.5 },
                IsEnabled = ImagesCollectionViewModel.NumberOfAssets > 0,
            });

            return menu;
        }

        private void ShowFieldEditor(object parameter)
        {
            // Opens the generic field editor for the model with no field preselected.
            ModelFieldEditor.Show((NamedRecord)Model, (FieldSelection)null);
        }

        /// <summary>
        /// Menu command that applies one fixed symbol through the view model's Symbol setter, which
        /// records the change for undo.
        /// </summary>
        internal sealed class SetSymbolCommand : ICommand
        {
            private readonly WaypointSymbol.eWaypointSymbolId id;
            private readonly WaypointViewModel viewModel;

            public SetSymbolCommand(WaypointViewModel vm, WaypointSymbol.eWaypointSymbolId id)
            {
                viewModel = vm;
                this.id = id;
            }

            public void Execute(object parameter)
            {
                viewModel.Symbol = id;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
        }

        /// <summary>
        /// Captures the waypoint model when the menu is built. A null target collection means a new
        /// collection is created when the command runs.
        /// </summary>
        internal sealed class MoveToCollectionCommand : ICommand
        {
            private readonly Models.WaypointCollection source;
            private readonly Models.WaypointCollection export;
            private readonly Waypoint model;


            internal MoveToCollectionCommand(WaypointViewModel vm, Models.WaypointCollection export)
            {
                model = vm.Model;
                source = model.WaypointCollection;
                this.export = export;
            }

            #region ICommand Members

            public void Execute(object parameter)
            {
                if (export == null)
                {
                    // If the picker returns null, no collection is made and nothing is moved.
                    var export_collection = CollectionPicker.MakeNewWaypointCollection();
                    if (export_collection != null)
                        new WaypointMoveAction(export_collection, model).Execute();
                }
                else
                {
                    // The move action is handed the captured model itself, so this waypoint leaves
                    // its current collection.
                    new WaypointMoveAction(export, model).Execute();
                }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            #endregion
        }

        /// <summary>
        /// Like MoveToCollectionCommand, except that it inserts a clone of the waypoint, so the
        /// original stays in its collection.
        /// </summary>
        internal sealed class CopyToCollectionCommand : ICommand
        {
            private readonly Models.WaypointCollection export;
            private readonly Waypoint model;

            internal CopyToCollectionCommand(WaypointViewModel vm, Models.WaypointCollection export)
            {
                model = vm.Model;
                this.export = export;
            }

            public void Execute(object parameter)
            {
                if (export == null)
                {
                    // A null result from the picker ends the command without adding anything.
                    var export_collection = CollectionPicker.MakeNewWaypointCollection();
                    if (export_collection != null)
                        new WaypointEditCommand(export_collection, model.Clone() as Waypoint).Execute();
                }
                else
                {
                    // A clone is inserted rather than the model itself, so the copy can be edited
                    // independently of the original.
                    new WaypointEditCommand(export, model.Clone() as Waypoint).Execute();
                }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
        }
        #endregion
    }
}

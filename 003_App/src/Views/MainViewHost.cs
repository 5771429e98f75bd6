/*
 * Runs a single host that shows each view model in its own DockWindow inside a DockSite's
 * split-panel tree, and tracks which one is active. AddViewModel registers a view model, builds
 * its window with a bound header and handlers for activation and closing, and puts it in the first
 * visible window group. RemoveViewModel undoes that registration and window placement. Window
 * events flow through OnWindowActivated into the ActiveViewModel setter, which selects the window,
 * shows the ribbon tab and raises change notifications for the dependent properties. SetDockSite
 * must run before AddViewModel, CloseAll or any layout member, since they all dereference
 * dockSite.
 */
using DevComponents.WpfDock;
using LorroZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Views
{
    /// <summary>
    /// Provides support for managing LorroZo document and tool window layout.
    /// </summary>
    internal sealed class MainViewHost : ViewModelBase2
    {
        /// <summary>
        /// Gives a window a generated name when AddViewModel gets an empty guid, and removes the
        /// key binding stored under that name when the view model is removed.
        /// </summary>
        private readonly NameRegistry inputBindingManager;

        /// <summary>
        /// The mutable store. Outside code sees it only through the read-only ViewModels wrapper,
        /// so additions and removals must go through AddViewModel and RemoveViewModel.
        /// </summary>
        private ObservableCollection<ViewModelBase3> viewModels;
        private ReadOnlyObservableCollection<ViewModelBase3> viewModelsCollection;

        private DockSite dockSite;
        /// <summary>
        /// Created lazily by PropertiesControls. Use that property rather than this field, which
        /// can still be null.
        /// </summary>
        private Dictionary<ViewModelBase3, ContentPresenter> viewModelContentPresenters;
        /// <summary>
        /// Created lazily by LayersControls. Use that property rather than this field.
        /// </summary>
        private Dictionary<ViewModelBase3, ContentPresenter> viewModelLayersContentPresenters;
        private ViewModelBase3 activeViewModel;

        /// <summary>
        /// Layout string captured by SaveLayout. While it is still empty, RestoreLayout does
        /// nothing.
        /// </summary>
        private string tempLayout = string.Empty;
        /// <summary>
        /// One window per hosted view model. Dictionary.Add throws on a duplicate key, which
        /// AddViewModel's Contains check prevents.
        /// </summary>
        private Dictionary<ViewModelBase3, DockWindow> dockWindows;
        // The floating window RemoveViewModel is closing; its Closed handler must not remove it again.
        private DockWindow closingWindow;

        /// <summary>
        /// Prevents a default instance of the <see cref="MainViewHost" /> class from being created.
        /// </summary>
        private MainViewHost()
        {
            // create collections
            this.viewModels = new ObservableCollection<ViewModelBase3>();
            this.ViewModels = new ReadOnlyObservableCollection<ViewModelBase3>(this.viewModels);
            // initialize input binding manager
            this.inputBindingManager = new NameRegistry();
            this.dockWindows = new Dictionary<ViewModelBase3, DockWindow>();
        }

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static MainViewHost Instance = new MainViewHost();

        /// <summary>
        /// Gets a collection containing all view models.
        /// </summary>
        public ReadOnlyObservableCollection<ViewModelBase3> ViewModels
        {
            get { return this.viewModelsCollection; }
            internal set { this.viewModelsCollection = value; }
        }

        /// <summary>
        /// Sets the visual elements displaying the associated view models.
        /// </summary>
        /// <param name="dockSite">The <see cref="DockSite"/> containing the main layout.</param>
        public void SetDockSite(DockSite dockSite)
        {
            this.dockSite = dockSite;
        }

        /// <summary>
        /// Returns the first window group which isnt hidden
        /// </summary>
        private DockWindowGroup GetVisibleWindowGroup(SplitPanel splitPanel)
        {
            foreach (var item in splitPanel.Children)
            {
                if (item is DockWindowGroup && ((DockWindowGroup)item).Visibility == Visibility.Visible)
                    return item as DockWindowGroup;

                if (item is SplitPanel)
                {
                    var win = this.GetVisibleWindowGroup(item as SplitPanel);
                    if (win != null)
                        return win;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the whole split-panel tree depth-first and calls Close on every DockWindow in
        /// every group. CloseAll uses this to close windows left over after its removals.
        /// </summary>
        private void RecurseWindowGroups(SplitPanel splitPanel)
        {
            foreach (var item in splitPanel.Children)
            {
                if (item is DockWindowGroup)
                {
                    var wg = item as DockWindowGroup;
                    foreach (var item2 in wg.Items)
                    {
                        if (item2 is DockWindow)
                        {
                            var doc = item2 as DockWindow;
                            doc.Close();
                        }
                    }
                }
                else if (item is SplitPanel)
                {
                    this.RecurseWindowGroups(item as SplitPanel);
                }
            }
        }


        /// <summary>
        /// Adds the specified view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public void AddViewModel(ViewModelBase3 viewModel, string guid)
        {
            // Adding a view model twice is ignored, so the first window and its name are kept.
            if (this.viewModels.Contains(viewModel))
                return;

            this.viewModels.Add(viewModel);

            // Every view model except plotter and background-image ones gets a properties
            // presenter. For those two, ActiveViewModelPropertiesControl returns null.
            if (!(viewModel is GeoPlotterViewModel) && !(viewModel is BackgroundImageViewModel))
            {
                this.PropertiesControls[viewModel] = new ContentPresenter() { Content = viewModel };
            }

            // Only project view models get a layers presenter, matching ShowLayers.
            if (viewModel is ProjectViewModel)
            {
                this.LayersControls[viewModel] = new ContentPresenter() { Content = viewModel };
            }


            // The site's root content must be a SplitPanel. This throw happens after the view
            // model has already been added to viewModels and the presenter maps.
            var model = (this.dockSite.Content as SplitPanel);
            if (model == null)
                throw new Exception("no split panel");

            DockWindowGroup firstWindowGroup = GetVisibleWindowGroup(model);

            // When no group is visible, including when there are none, a new group is appended to
            // the root panel.
            if (firstWindowGroup == null)
            {
                firstWindowGroup = new DockWindowGroup();
                model.Children.Add(firstWindowGroup);
            }

            DockWindow dockWindow = new DockWindow();
            dockWindow.DataContext = viewModel;

            var contentPresenter = new ContentPresenter() { Content = viewModel };

            dockWindow.Content = contentPresenter;
            // Turns off docking at all four edges for every hosted window.
            dockWindow.CanDockTop = false;
            dockWindow.CanDockBottom = false;
            dockWindow.CanDockLeft = false;
            dockWindow.CanDockRight = false;

            // Closable view models get a close button and may float. Others hide the button and
            // can neither close nor float.
            if (viewModel.CanClose)
            {
                dockWindow.CloseButtonVisibility = Visibility.Visible;
                dockWindow.CanFloat = true;
            }
            else
            {
                dockWindow.CloseButtonVisibility = Visibility.Collapsed;
                dockWindow.CanClose = false;
                dockWindow.CanDockRight = false;
                dockWindow.CanFloat = false;
            }

            // ImageSource is parsed as a URI, and an ill-formed string throws UriFormatException.
            // The bitmap paints a 16x16 canvas used as the tab icon.
            if (viewModel.ImageSource != null)
            {
                var icon = new Canvas()
                {
                    Height = 16,
                    Width = 16,
                    Background = new ImageBrush(new BitmapImage(new Uri(viewModel.ImageSource)))
                };

                dockWindow.Image = icon;
            }
            dockWindow.FontSize = 14;
            // Binding the header to the view model's Name keeps the tab title current when the
            // name changes.
            var headerBinding = new Binding("Name") { Source = viewModel };
            dockWindow.SetBinding(HeaderedContentControl.HeaderProperty, headerBinding);
            // Both selecting and activating a window route to OnWindowActivated, which makes its
            // view model active.
            dockWindow.Selected += OnWindowActivated;
            dockWindow.Activated += OnWindowActivated;
            // When the user closes a window, its view model is removed. The check against
            // closingWindow skips a window that RemoveViewModel itself is closing, which avoids a
            // second removal. A presenter that does not hold a view model throws.
            dockWindow.Closed += new RoutedEventHandler((s, e) =>
            {
                var current = s as DockWindow;
                if (current != null)
                {
                    if (current.Content is ContentPresenter)
                    {
                        var presenter = (current.Content as ContentPresenter).Content as ViewModelBase3;
                        if (presenter != null)
                        {
                            if (current != this.closingWindow)
                                this.RemoveViewModel(presenter);
                        }
                        else
                            throw new Exception("invalid window content");

                        e.Handled = false;
                    }

                }

            });
            
            dockWindow.Name = guid == string.Empty ? this.inputBindingManager.CreateWindowName(viewModel) : guid;

            // The window is registered before it joins the group, so GetDockWindow already finds
            // it when the group's events fire.
            this.dockWindows.Add(viewModel, dockWindow);
            firstWindowGroup.Items.Add(dockWindow);
            // Refreshes the group's visibility after the new item is added.
            firstWindowGroup.UpdateVisibility();
        }

        /// <summary>
        /// Copies the view models first because RemoveViewModel removes each from viewModels, and
        /// changing a collection during foreach throws. Afterwards it closes any windows still left
        /// in the layout tree.
        /// </summary>
        public void CloseAll()
        {
            var toBeClosed = new List<ViewModelBase3>();
            foreach (var viewModel in this.viewModels)
            {
                toBeClosed.Add(viewModel);
            }
            foreach (var viewModel in toBeClosed)
            {
                this.RemoveViewModel(viewModel);
            }
            if ((this.dockSite.Content as SplitPanel) != null)
            {
                this.RecurseWindowGroups(this.dockSite.Content as SplitPanel);
            }
        }

        /// <summary>
        /// Removes the specified view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public void RemoveViewModel(ViewModelBase3 viewModel)
        {
            // Exceptions from stopping recent-file updates are swallowed so that the rest of the
            // removal still runs.
            try
            {
                RecentFiles.GetInstance().CloseUpdates(viewModel);
            }
            catch (Exception ex)
            {
            }


            var dockWindow = this.GetDockWindow(viewModel);
            if (dockWindow != null)
            {
                dockWindow.Selected -= this.OnWindowActivated;
                this.inputBindingManager.TryRemoveKeyBinding(dockWindow.Name);

                // A floating window is closed explicitly. closingWindow is set only for the
                // duration of Close, so the Closed handler recognises the window and does not call
                // RemoveViewModel again.
                if (dockWindow.IsFloating)
                {
                    this.closingWindow = dockWindow;
                    dockWindow.Close();
                    this.closingWindow = null;
                }

                // remove dock window
                var windowGroup = dockWindow.ParentGroup;
                // Takes the window out of its group and refreshes visibility, so a group left
                // empty can hide.
                if (windowGroup != null)
                {

                    windowGroup.Items.Remove(dockWindow);
                    windowGroup.UpdateVisibility();
                }
            }

            // unregister objects
            this.viewModels.Remove(viewModel);

            // notify property change
            if (this.ActiveViewModel == viewModel)
                this.ActiveViewModel = this.viewModels.Count == 0 ? null : this.viewModels[0];

            // By the time this runs, the active-view-model fallback has already picked
            // viewModels[0], whose own window is still registered, so the setter can find and
            // select it.
            this.dockWindows.Remove(viewModel);
            if (this.PropertiesControls.ContainsKey(viewModel))
                this.PropertiesControls.Remove(viewModel);

            if (this.LayersControls.ContainsKey(viewModel))
                this.LayersControls.Remove(viewModel);

            WindowManager.CloseViewModels(viewModel);

        }

        /// <summary>
        /// Created on first access, so it is never null.
        /// </summary>
        private Dictionary<ViewModelBase3, ContentPresenter> PropertiesControls
        {
            get
            {
                if(viewModelContentPresenters == null)
                {
                    viewModelContentPresenters = new Dictionary<ViewModelBase3, ContentPresenter>();
                }
                return viewModelContentPresenters;
            }            
        }

        private Dictionary<ViewModelBase3, ContentPresenter> LayersControls
        {
            get
            {
                if (viewModelLayersContentPresenters == null)
                {
                    viewModelLayersContentPresenters = new Dictionary<ViewModelBase3, ContentPresenter>();
                }
                return viewModelLayersContentPresenters;
            }
        }

        /// <summary>
        /// Null when nothing is active, or when the active view model is a plotter or background
        /// image that has no properties presenter.
        /// </summary>
        public ContentPresenter ActiveViewModelPropertiesControl
        {
            get
            {
                if (ActiveViewModel != null && PropertiesControls.ContainsKey(ActiveViewModel))
                {
                    
                     return PropertiesControls[ActiveViewModel];
                }
                return null;
            }
        }

        /// <summary>
        /// Non-null only while a project view model is active, because only those get a layers
        /// presenter.
        /// </summary>
        public ContentPresenter ActiveViewModelLayersControl
        {
            get
            {
                if (ActiveViewModel != null && LayersControls.ContainsKey(ActiveViewModel))
                {

                    return LayersControls[ActiveViewModel];
                }
                return null;
            }
        }

        public bool ShowLayers
        {
            get{
                return ActiveViewModel is ProjectViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the active view model.
        /// </summary>
        public ViewModelBase3 ActiveViewModel
        {
            get
            {
                return this.activeViewModel;
            }

            set
            {
                if (value != this.activeViewModel)
                {
                    this.activeViewModel = value;

                    // Null only clears the active view model. No window is selected and no ribbon
                    // tab is shown, but the notifications below still fire.
                    if (value != null)
                    {
                        if (this.viewModels.Contains(value) == false)
                            this.AddViewModel(value, String.Empty);

                        var window = GetDockWindow(value);
                        if (window != null)
                        {
                            window.IsSelected = true;
                        }
                        else
                        {
                            throw new System.Exception(string.Format("Can not find dock window for {0}", value.Name));
                        }

                        RibbonTabManager.GetInstance().ShowTabFor(value);
                    }

                    // notify property change
                    this.OnPropertyChanged("ActiveViewModel");
                    this.OnPropertyChanged("ActiveViewModelLayersControl");
                    this.OnPropertyChanged("ActiveViewModelPropertiesControl");
                    this.OnPropertyChanged("ShowLayers");
                }
            }
        }
        
        /// <summary>
        /// Reads or replaces the whole layout through the dock site's serialized Layout string.
        /// </summary>
        public string DockingLayout
        {
            get { return this.dockSite.Layout; }
            set {
                this.dockSite.Layout = value;
            }
        }

        /// <summary>
        /// Keeps a single saved slot, and each call overwrites it.
        /// </summary>
        public void SaveLayout()
        {
            tempLayout = this.dockSite.Layout;
        }

        /// <summary>
        /// Applies the saved layout only if one exists. Errors are passed to ExceptionReporter
        /// instead of being thrown.
        /// </summary>
        public void RestoreLayout()
        {
            try
            {
                if (tempLayout != String.Empty)
                {
                    this.dockSite.Layout = tempLayout;
                }
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportException(ex);
            }
        }

        /// <summary>
        /// Puts the docking layout of the last SaveLayout back.
        /// </summary>
        public void Run()
        {
            RestoreLayout();
        }

        /// <summary>
        /// Compacts the open workspace's database, giving back the space of deleted rows.
        /// </summary>
        public void RunMaintenance()
        {
            WorkspaceManager.Instance.DB.ExecuteNonQuery("VACUUM;");
        }

        /// <summary>
        /// Cancels closing when the window's view model reports that it cannot close.
        /// </summary>
        private void DockWindow_Closing(object sender, CancelSourceRoutedEventArgs e)
        {
            var currentDockWindow = sender as DockWindow;
            if (currentDockWindow != null)
            {
                if (currentDockWindow.Content is ContentPresenter)
                {
                    var presenter = (currentDockWindow.Content as ContentPresenter).Content as ViewModelBase3;
                    if (!presenter.CanClose)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the view model held in the window's presenter the active one. Windows whose
        /// content is not a ContentPresenter holding a view model are ignored.
        /// </summary>
        public void OnWindowActivated(object sender, RoutedEventArgs e)
        {
            var currentDockWindow = sender as DockWindow;
                if (currentDockWindow != null)
                {
                    if (currentDockWindow.Content is ContentPresenter)
                    {


                        var presenter = (currentDockWindow.Content as ContentPresenter).Content as ViewModelBase3;
                        if (presenter != null)
                        {
                            this.ActiveViewModel = presenter;

                            var tempLayout = this.dockSite.Layout;
                        }
                    }
                }
        }
        
        /// <summary>
        /// Returns the live dictionary itself, so changes made through it affect this host.
        /// </summary>
        public Dictionary<ViewModelBase3, DockWindow> DockWindows
        {
            get
            {
                return this.dockWindows;
            }
        }

        /// <summary>
        /// Returns null for a null or unregistered view model instead of throwing.
        /// </summary>
        public DockWindow GetDockWindow(ViewModelBase3 activeViewModel)
        {
            if (activeViewModel != null && dockWindows.ContainsKey(activeViewModel))
            {
                return dockWindows[activeViewModel];                
            }
            return null;
        }
    }
}

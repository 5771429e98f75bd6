/*
 * A single shared workspace keeps the open view models, each paired with a DockWindow placed in a
 * DockSite. AddViewModel looks for the first visible DockWindowGroup in the site's SplitPanel
 * tree, creating one if none is visible, and puts a new window there whose content and header come
 * from the model. The model is recorded in ViewModels, DockWindows and, for most model types, a
 * properties presenter map. RemoveViewModel undoes all of that, and the window's Closed handler
 * calls it when the user closes a tab. ActiveViewModel and window selection keep each other in
 * step. SetDockSite must be called before any member that touches the dock site, because dockSite
 * stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Views {
    internal sealed class DockWorkspace : TreeViewModelBase {
        /// <summary>
        /// The constructor is private, so Instance is the only workspace. ViewModels wraps
        /// viewModels read-only: outside code sees every change but can only add or remove through
        /// AddViewModel and RemoveViewModel.
        /// </summary>
        private DockWorkspace() {
            viewModels = new ObservableCollection<ViewModelBase>();
            ViewModels = new ReadOnlyObservableCollection<ViewModelBase>(viewModels);
            windowNames = new WindowNameRegistry();
            dockWindows = new Dictionary<ViewModelBase, DevComponents.WpfDock.DockWindow>();
        }

        public static DockWorkspace Instance = new DockWorkspace();

        /// <summary>
        /// Gets a list of all opened models
        /// </summary>
        /// <value>The models.</value>
        public ReadOnlyObservableCollection<ViewModelBase> ViewModels {
            get;
            internal set;
        }

        /// <summary>
        /// An empty string means no layout has been saved yet, and RestoreLayout then leaves the
        /// current layout alone.
        /// </summary>
        private string savedLayout = string.Empty;//backup current docking window layout
        /// <summary>
        /// Must run before AddViewModel, RemoveAllViewModels, DockingLayout, SaveLayout or
        /// RestoreLayout, which all dereference dockSite.
        /// </summary>
        public void SetDockSite(DevComponents.WpfDock.DockSite site) {
            dockSite = site;
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first DockWindowGroup whose
        /// Visibility is Visible, descending into nested SplitPanels. Returns null if there is
        /// none. Example: children [hidden group, SplitPanel[visible group G]] returns G, because
        /// the hidden group is passed over and the nested panel is searched.
        /// </summary>
        private DevComponents.WpfDock.DockWindowGroup FindVisibleGroup(DevComponents.WpfDock.SplitPanel splitPanel) {
            foreach (object item in splitPanel.Children) {
                if (item is DevComponents.WpfDock.DockWindowGroup && ((item as DevComponents.WpfDock.DockWindowGroup)).Visibility == Visibility.Visible) {
                    return item as DevComponents.WpfDock.DockWindowGroup;
                }

                if (item is DevComponents.WpfDock.SplitPanel) {
                    var group = FindVisibleGroup(item as DevComponents.WpfDock.SplitPanel);
                    if (group != null) {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recurses through nested SplitPanels and calls Close on every DockWindow in every group,
        /// whether the group is visible or not.
        /// </summary>
        private void CloseAllDockWindows(DevComponents.WpfDock.SplitPanel splitPanel) {
            foreach (object item in splitPanel.Children) {
                if (item is DevComponents.WpfDock.DockWindowGroup) {
                    foreach (object item2 in ((item as DevComponents.WpfDock.DockWindowGroup)).Items) {
                        if (item2 is DevComponents.WpfDock.DockWindow) {
                            (item2 as DevComponents.WpfDock.DockWindow).Close();
                        }
                    }
                }
                else if (item is DevComponents.WpfDock.SplitPanel) {
                    CloseAllDockWindows(item as DevComponents.WpfDock.SplitPanel);
                }
            }
        }

        /// <summary>
        /// Does nothing for a model already in viewModels, so a model never gets two windows. An
        /// empty name makes windowNames generate the window's Name.
        /// </summary>
        public void AddViewModel(ViewModelBase viewModel, string name) {

            if (viewModels.Contains(viewModel)) {
                return;
            }

            // Failures from the repository call are swallowed, so the model is still added and
            // shown even if that call throws.
            try {
                new TrackRepository(WorkspaceManager.Instance.DB).cxw(viewModel);
            }
            catch (Exception) {
            }

            viewModels.Add(viewModel);

            // PanelViewModelA and PanelViewModelB get no properties presenter, so
            // ActiveViewModelPropertiesControl returns null while one of them is active.
            if (!(viewModel is PanelViewModelA) && !(viewModel is PanelViewModelB)) {
                GetPropertiesControls()[viewModel] = new ContentPresenter() { Content = viewModel };
            }

            if (!(dockSite.Content is DevComponents.WpfDock.SplitPanel)) {
                throw new Exception(ResourceStrings.Lookup(-904170502));
            }
            DevComponents.WpfDock.SplitPanel Host = (dockSite.Content as DevComponents.WpfDock.SplitPanel);
            // A new group is appended to the host only when every existing group is hidden or
            // there is no group.
            var panel = FindVisibleGroup(Host);
            if (panel == null) {
                panel = new DevComponents.WpfDock.DockWindowGroup();
                Host.Children.Add(panel);
            }

            // Docking to the four sides is turned off. The window's content is a ContentPresenter
            // holding the model, which is how the Closed handler and OnDockWindowSelected find the
            // model again.
            DevComponents.WpfDock.DockWindow dockWin = new DevComponents.WpfDock.DockWindow {
                DataContext = viewModel,
                Content = new ContentPresenter { Content = viewModel },
                CanDockTop = false,
                CanDockBottom = false,
                CanDockLeft = false,
                CanDockRight = false
            };

            // Closable models get a close button and may float. Other models can neither be closed
            // from the window nor floated.
            if (viewModel.CanClose) {
                dockWin.CloseButtonVisibility = Visibility.Visible;
                dockWin.CanFloat = true;
            }
            else {
                dockWin.CloseButtonVisibility = Visibility.Collapsed;
                dockWin.CanClose = false;
                dockWin.CanDockRight = false;
                dockWin.CanFloat = false;
            }

            // ImageSource is used as a URI string; the Uri constructor throws if the string is not
            // a valid URI.
            if (viewModel.ImageSource != null) {
                Canvas symbolCanvas = new Canvas() {
                    Height = 16,
                    Width = 16,
                    Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri(viewModel.ImageSource)))
                };
                dockWin.Image = symbolCanvas;
            }

            dockWin.FontSize = 14;
            // The header is bound to a property of the model whose path comes from a resource
            // lookup, so renaming the model updates the tab text.
            Binding b = new Binding(ResourceStrings.Lookup(-904170717)) { Source = viewModel };
            dockWin.SetBinding(HeaderedContentControl.HeaderProperty, b);

            // Both selecting and activating a window route to OnDockWindowSelected, which makes
            // that window's model active.
            dockWin.Selected += OnDockWindowSelected;
            dockWin.Activated += OnDockWindowSelected;
            // If the user closes a window, its model is removed through RemoveViewModel. The
            // handler skips that call when the window is closingWindow, because RemoveViewModel is
            // already running for it. A presenter holding something other than a ViewModelBase
            // throws.
            dockWin.Closed += new System.Windows.RoutedEventHandler((object sender, System.Windows.RoutedEventArgs args) => {
                DevComponents.WpfDock.DockWindow closedWindow = sender as DevComponents.WpfDock.DockWindow;
                if (closedWindow != null && closedWindow.Content is ContentPresenter) {
                    var closedModel = (closedWindow.Content as ContentPresenter).Content as ViewModelBase;
                    if (closedModel != null) {
                        if (closedWindow != closingWindow) {
                            RemoveViewModel(closedModel);
                        }
                    }
                    else {
                        throw new Exception(ResourceStrings.Lookup(-904170686));
                    }
                    args.Handled = false;
                }
                return;
            });

            dockWin.Name = name == string.Empty ? windowNames.cea(viewModel) : name;
            DockWindows.Add(viewModel, dockWin);
            panel.Items.Add(dockWin);
            panel.UpdateVisibility();
        }

        /// <summary>
        /// The models are copied to a list first because RemoveViewModel removes from viewModels,
        /// and enumerating a collection while changing it throws. Afterwards any DockWindows still
        /// in the site's tree are closed too.
        /// </summary>
        public void RemoveAllViewModels() {
            //close all dockwindows
            var v = new List<ViewModelBase>();
            foreach (ViewModelBase item in viewModels) {
                v.Add(item);
            }
            foreach (ViewModelBase item in v) {
                RemoveViewModel(item);
            }
            if (dockSite.Content is DevComponents.WpfDock.SplitPanel) {
                CloseAllDockWindows(dockSite.Content as DevComponents.WpfDock.SplitPanel);
            }
        }

        /// <summary>
        /// Works even for an unknown model: FindDockWindow returns null, and the Remove calls then
        /// change nothing. The repository call's errors are swallowed, as in AddViewModel.
        /// </summary>
        public void RemoveViewModel(ViewModelBase viewModel) {
            try {
                new TrackRepository(WorkspaceManager.Instance.DB).cxu(viewModel);
            }
            catch (Exception) {
            }
            DevComponents.WpfDock.DockWindow w = FindDockWindow(viewModel);
            if (w != null) {
                w.Selected -= OnDockWindowSelected;
                // Hands the window's name back to the registry that generated names in
                // AddViewModel.
                windowNames.ceb(w.Name);
                // Only a floating window is closed here. closingWindow is set around Close so that
                // the Closed handler does not call RemoveViewModel again for the same model, and
                // finally clears it even if Close throws.
                if (w.IsFloating) {
                    closingWindow = w;
                    try {
                        w.Close();
                    }
                    finally {
                        closingWindow = null;
                    }
                }
                // Docked windows are taken out of their group directly, and the group refreshes
                // its visibility, which may hide it when it becomes empty.
                DevComponents.WpfDock.DockWindowGroup panel = w.ParentGroup;
                if (panel != null) {
                    panel.Items.Remove(w);
                    panel.UpdateVisibility();
                }
            }

            viewModels.Remove(viewModel);

            // This runs after the model has left viewModels, so the replacement is never the
            // removed model. Example: models [A, B, C] with B active; removing B leaves [A, C] and
            // makes A active, and the setter selects A's window. Removing the last model sets
            // null.
            if (ActiveViewModel == viewModel) {
                ActiveViewModel = viewModels.Count == 0 ? null : viewModels[0];
            }
            DockWindows.Remove(viewModel);

            if (GetPropertiesControls().ContainsKey(viewModel))
                GetPropertiesControls().Remove(viewModel);

            TrackViewService.ljp(viewModel);
        }

        /// <summary>
        /// Gets the properties controls of the open models
        /// </summary>
        private Dictionary<ViewModelBase, ContentPresenter> GetPropertiesControls() {
            // The map is created lazily on first use.
            if (propertiesControls == null)
                propertiesControls = new Dictionary<ViewModelBase, ContentPresenter>();
            return propertiesControls;
        }

        // backing store
        private Dictionary<ViewModelBase, ContentPresenter> propertiesControls;
        // backing store
        private ViewModelBase activeViewModel;
        // backing store
        private Dictionary<ViewModelBase, DevComponents.WpfDock.DockWindow> dockWindows;
        /// <summary>
        /// Gets the properties control of the active view model
        /// </summary>
        public ContentPresenter ActiveViewModelPropertiesControl {
            // Returns null when nothing is active or when the active model has no presenter.
            get {
                if (ActiveViewModel != null && GetPropertiesControls().ContainsKey(ActiveViewModel)) {
                    return GetPropertiesControls()[ActiveViewModel];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the active view model.
        /// </summary>
        /// <value>The active view model.</value>
        public ViewModelBase ActiveViewModel {
            get {
                return activeViewModel;
            }
            // Assigning the current value does nothing. If selecting the window raises Selected,
            // the handler assigns the same model again, and this check stops the loop.
            set {
                if (value != activeViewModel) {
                    activeViewModel = value;

                    if (value != null) {
                        // A model that is not open yet is added first with a generated window
                        // name, so assigning any model opens it.
                        if (!viewModels.Contains(value)) {
                            AddViewModel(value, string.Empty);
                        }

                        DevComponents.WpfDock.DockWindow win = FindDockWindow(value);
                        if (win != null) {
                            win.IsSelected = true;
                        }
                        else {
                            // Only reached if the model is in viewModels but has no window in
                            // DockWindows.
                            throw new Exception(string.Format(ResourceStrings.Lookup(-904170690), value.Name));
                        }
                    }

                    // Both change notifications are raised, even when the new value is null.
                    OnPropertyChanged(ResourceStrings.Lookup(-904170645));
                    OnPropertyChanged(ResourceStrings.Lookup(-904173319));
                }
            }
        }

        /// <summary>
        /// Gets or sets the dockwindows (this control) docking layout
        /// </summary>
        /// <value>The layout.</value>
        public string DockingLayout {
            // Passes straight through to the dock site's serialized layout string.
            get {
                return dockSite.Layout;
            }
            set {
                dockSite.Layout = value;
            }
        }

        // Records the current layout
        public void SaveLayout() {
            // Keeps only one snapshot; each call overwrites the previous one.
            savedLayout = dockSite.Layout;
        }

        /// <summary>
        /// Errors from applying the layout are passed to ExceptionReporter and not rethrown.
        /// </summary>
        public void RestoreLayout() {
            try {
                if (savedLayout != string.Empty) {
                    dockSite.Layout = savedLayout;
                }
            }
            catch (Exception ex) {
                ExceptionReporter.ReportException(ex);
            }
        }

        /// <summary>
        /// Cancels closing for a window whose model has CanClose false.
        /// </summary>
        private void OnDockWindowClosing(object sender, DevComponents.WpfDock.CancelSourceRoutedEventArgs args) {
            DevComponents.WpfDock.DockWindow win = sender as DevComponents.WpfDock.DockWindow;
            if (win != null && win.Content is ContentPresenter) {
                var model = (win.Content as ContentPresenter).Content as ViewModelBase;
                if (!model.CanClose)
                    args.Cancel = true;
            }
        }

        /// <summary>
        /// The sender must be a DockWindow. Its presenter's model becomes ActiveViewModel.
        /// </summary>
        public void OnDockWindowSelected(object sender, RoutedEventArgs args) {
            DevComponents.WpfDock.DockWindow win = sender as DevComponents.WpfDock.DockWindow;
            ContentPresenter cp = win.Content as ContentPresenter;
            if (cp != null) {
                ViewModelBase model = cp.Content as ViewModelBase;
                if (model != null) {
                    ActiveViewModel = model;
                    string layout = dockSite.Layout;
                }
            }
        }

        /// <summary>
        /// Gets windows for each open model
        /// </summary>
        public Dictionary<ViewModelBase, DevComponents.WpfDock.DockWindow> DockWindows {
            // Returns the live dictionary, not a copy, so changes made by callers affect
            // FindDockWindow and RemoveViewModel.
            get {
                return dockWindows;
            }
        }

        /// <summary>
        /// Gets the dockwindow associated with the supplied model
        /// </summary>
        /// <param name="viewModel">The model.</param>
        public DevComponents.WpfDock.DockWindow FindDockWindow(ViewModelBase viewModel) {
            // Returns null for a null model or for a model with no registered window.
            if (viewModel == null) {
                return null;
            }

            if (dockWindows.ContainsKey(viewModel)) {
                return dockWindows[viewModel];
            }
            return null;
        }

        /// <summary>
        /// Supplies window names through cea when AddViewModel gets an empty name, and gets them
        /// back through ceb in RemoveViewModel.
        /// </summary>
        private WindowNameRegistry windowNames;
        // window being closed from RemoveViewModel, whose Closed handler must not remove it again
        private DevComponents.WpfDock.DockWindow closingWindow;
        /// <summary>
        /// Order matters: after the active model is removed, the first remaining entry becomes
        /// active.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ViewModelBase> viewModels;
        /// <summary>
        /// Null until SetDockSite is called.
        /// </summary>
        private DevComponents.WpfDock.DockSite dockSite;
    }
}

/*
 * Hosts the main ribbon window. After loading, it hands the dock site to the view host, records
 * the starting layout and restores the saved window bounds. After the first render, it applies the
 * saved auto-hide states and then opens a workspace named on the command line or shows the startup
 * dialog. Edit commands raised anywhere in the window are routed through command bindings to the
 * command sinks of whichever document the view host reports as active. A nested busy counter
 * disables and dims the window around modal work. On closing, the window asks for confirmation
 * while busy scopes are active, then saves its window state, dock layout and recent files.
 */
namespace Views {
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    
    
    /// <summary>
    /// MainWindow2
    /// </summary>
    public sealed partial class MainWindow2 : DevComponents.WpfRibbon.RibbonWindow {

        /// <summary>
        /// Nesting depth of BeginBusy/EndBusy pairs; the window dims only on the first Begin and
        /// undims once it drops back to zero.
        /// </summary>
        private int busyCount;

        /// <summary>
        /// ForwardEditCommands runs once, right after InitializeComponent, so each command gets a
        /// single binding on this window. The handlers look up the active document on every call
        /// instead of capturing it here.
        /// </summary>
        public MainWindow2() {
            this.InitializeComponent();
            this.ForwardEditCommands();
        }

        /// <summary>
        /// The edit commands that the view models and panels register in their CommandSinks.
        /// </summary>
        private static readonly ICommand[] SinkCommands = {
            ApplicationCommands.Undo, ApplicationCommands.Redo, ApplicationCommands.Cut, ApplicationCommands.Copy,
            ApplicationCommands.Paste, ApplicationCommands.Delete, ApplicationCommands.SelectAll, ApplicationCommands.Save,
            ApplicationCommands.New, LorroZo.RoutedCommands.RoutedUICommands.Edit, LorroZo.RoutedCommands.RoutedUICommands.EditGeometry,
            LorroZo.RoutedCommands.RoutedUICommands.CancelEdit, LorroZo.RoutedCommands.RoutedUICommands.CommitEdit,
            LorroZo.RoutedCommands.RoutedUICommands.ImportMapLayer, LorroZo.RoutedCommands.RoutedUICommands.MoveBack,
            LorroZo.RoutedCommands.RoutedUICommands.MoveForward
        };

        /// <summary>
        /// Joins the edit commands (keyboard, context menus, the ribbon's Edit tab) that no panel
        /// handles (the asset trees and the layer list attach their own sinks) to the sinks of the
        /// active document: each command goes to the first of them that registers it.
        /// </summary>
        private void ForwardEditCommands() {
            // There is one binding per command, and both handlers call SinksOf afresh each time,
            // so switching the active document needs no rebinding.
            foreach (ICommand command in SinkCommands) {
                this.CommandBindings.Add(new CommandBinding(command, (sender, e) => {
                    // Sinks are tried in SinksOf order and a null entry is skipped. The loop stops
                    // at the first sink that reports handled and marks the routed event handled;
                    // if none does, e.Handled stays false.
                    foreach (VMCommanding.ICommandSink sink in SinksOf(MainViewHost.Instance.ActiveViewModel)) {
                        bool handled = false;
                        if (sink != null) {
                            sink.ExecuteCommand(e.Command, e.Parameter, out handled);
                        }
                        if (handled) {
                            e.Handled = true;
                            return;
                        }
                    }
                }, (sender, e) => {
                    // CanExecute follows the same order. A sink that does not claim the command
                    // may still have written e.CanExecute, and that value stays unless a later
                    // sink overwrites it.
                    foreach (VMCommanding.ICommandSink sink in SinksOf(MainViewHost.Instance.ActiveViewModel)) {
                        bool handled = false;
                        if (sink != null) {
                            e.CanExecute = sink.CanExecuteCommand(e.Command, e.Parameter, out handled);
                        }
                        if (handled) {
                            e.Handled = true;
                            return;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// The sinks of a document: its own, or for a project those of the view it shows (the track
        /// map's; on the contour map the selected layer's components', then the layer list's).
        /// </summary>
        private static IEnumerable<VMCommanding.ICommandSink> SinksOf(ViewModelBase3 viewModel) {
            // A null view model also ends up in the first branch and yields a single null, which
            // the callers skip.
            LorroZo.ViewModels.ProjectViewModel project = viewModel as LorroZo.ViewModels.ProjectViewModel;
            if (project == null) {
                // For a document that is not a project, exactly one value is yielded: the sink of
                // the first matching type among plotter, background image and sidescan mosaic, or
                // null when none matches.
                yield return (viewModel as GeoPlotterViewModel)?.CommandSink ?? (viewModel as BackgroundImageViewModel)?.CommandSink
                    ?? (viewModel as LorroZo.ViewModels.Mosaic.SidescanMosaicViewModel)?.CommandSink;
            } else if (project.ProjectView == LorroZo.ViewModels.eProjectView.CompositeTrack) {
                // Only the CompositeTrack and ContourMap views yield sinks. A project showing any
                // other view yields nothing, so every forwarded command stays unhandled.
                yield return project.CompositeTrackViewModel.CommandSink;
            } else if (project.ProjectView == LorroZo.ViewModels.eProjectView.ContourMap) {
                // With no selected map layer, layer is null and the next yield produces null, so
                // only the layer list's sink is consulted.
                object layer = project.ContourMapViewModel.MapLayerViewModelDisplayManager.SelectedMapLayer?.MapLayerViewModel;
                // Only polyline and polygon component layers expose a components sink. Any other
                // layer type yields null here, and the callers move on to the layer list.
                yield return (layer as MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent>)?.ComponentsCommandSink
                    ?? (layer as MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent>)?.ComponentsCommandSink;
                // This sink is yielded second, so the layer list receives a command only when the
                // selected layer's components did not handle it.
                yield return project.ProjectMapLayerManagerViewModel.CommandSink;
            }
        }

        /// <summary>
        /// The dock host is restyled and handed to the view host before the layout is saved from
        /// it. The master view then becomes the active document, which gives command forwarding a
        /// target, and the saved bounds are applied last.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            this.DockHost.ChangeColorScheme((DevComponents.WpfDock.eDockVisualStyle)8, System.Windows.Media.Color.FromRgb(0, 63, 120));
            MainViewHost.Instance.SetDockSite(this.DockHost);
            // The layout the window starts with is the one "Restore layout" goes back to.
            MainViewHost.Instance.SaveLayout();
            MainViewHost.Instance.ActiveViewModel = MainViewModel.Instance.MasterViewViewModel;
            this.RestoreWindowState();
        }

        /// <summary>
        /// ContentRendered fires after the window's content has first been drawn, so the auto-hide
        /// states and the startup dialog are applied to a visible window.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e) {
            this.ApplyDockLayout();
            // The first argument after the executable path is taken as a workspace to open, and a
            // successful open skips the startup dialog. A false result or any exception falls
            // through to the dialog.
            if (Environment.GetCommandLineArgs().Length > 1) {
                try {
                    if (WorkspaceManager.OpenExistingWorkspace(Environment.GetCommandLineArgs()[1])) {
                        return;
                    }
                } catch (Exception) {
                }
            }
            StartupDialog startupDialog = new StartupDialog();
            StartupViewModel startupViewModel = new StartupViewModel();
            startupDialog.DataContext = startupViewModel;
            startupDialog.Owner = this;
            startupDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // ShowDialog blocks until the dialog closes, so BeginBusy and EndBusy around it keep
            // the window dimmed and disabled for exactly the dialog's lifetime.
            this.BeginBusy();
            startupDialog.ShowDialog();
            this.EndBusy();
            // Only a DialogResult of false closes the main window; true or null leaves it open.
            if (startupDialog.DialogResult.HasValue && !startupDialog.DialogResult.Value) {
                base.Close();
            }
        }

        /// <summary>
        /// The window's IsEnabled is set to the opposite of busy. The fade from 0 to 0.7 opacity
        /// over half a second is started only while the overlay is collapsed, so an overlay that is
        /// already showing does not restart from zero.
        /// </summary>
        private void SetBusy(bool busy) {
            base.IsEnabled = !busy;
            System.Windows.Media.Animation.DoubleAnimation fadeIn = new System.Windows.Media.Animation.DoubleAnimation(0d, 0.7, new System.Windows.Duration(TimeSpan.FromSeconds(0.5)));
            if (this.DimmingGrid.Visibility == System.Windows.Visibility.Collapsed) {
                this.DimmingGrid.BeginAnimation(System.Windows.UIElement.OpacityProperty, fadeIn);
            }
            this.DimmingGrid.Visibility = busy ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only the outermost BeginBusy changes the UI. For example, Begin, Begin, End leaves
        /// busyCount at 1 with the window still dimmed, and the second End undims it.
        /// </summary>
        public void BeginBusy() {
            if (this.busyCount == 0) {
                this.SetBusy(true);
            }
            this.busyCount++;
        }

        public void EndBusy() {
            // The count never drops below zero, so an unmatched EndBusy still undims the window
            // without offsetting a later BeginBusy.
            if (this.busyCount > 0) this.busyCount--;
            if (this.busyCount <= 0) {
                this.SetBusy(false);
            }
        }

        /// <summary>
        /// The popup is bound to the waypoint's image collection before it opens; waypoint must not
        /// be null.
        /// </summary>
        public void ShowImages(WaypointViewModel waypoint) {
            this.imagesPopup.DataContext = waypoint.ImagesCollectionViewModel;
            this.imagesPopup.IsOpen = true;
        }

        /// <summary>
        /// An image preview dims the window behind it without disabling it, since the preview
        /// itself belongs to the window.
        /// </summary>
        public void OnPreviewPopupOpened() {
            // Opacity is set directly with no fade, to the same level the busy fade ends at.
            this.DimmingGrid.Opacity = 0.7;
            this.DimmingGrid.Visibility = System.Windows.Visibility.Visible;
        }

        public void OnPreviewPopupClosed() {
            // The overlay is hidden without touching busyCount or IsEnabled.
            this.DimmingGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the whole named manifest resource of the executing assembly as text. StreamReader
        /// decodes it as UTF-8 unless a byte order mark indicates another encoding.
        /// </summary>
        public static string ReadEmbeddedResource(string resourceName) {
            return new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)).ReadToEnd();
        }

        /// <summary>
        /// A dock window's content is shown only while its auto-hide panel is slid open and
        /// collapsed when the panel closes. A sender that is not a DockWindow, or content that is
        /// not a FrameworkElement, is ignored.
        /// </summary>
        private void OnDockWindowAutoHideOpenChanged(object sender, System.Windows.RoutedEventArgs e) {
            DevComponents.WpfDock.DockWindow window = sender as DevComponents.WpfDock.DockWindow;
            if (window != null) {
                System.Windows.FrameworkElement content = window.Content as System.Windows.FrameworkElement;
                if (content != null) {
                    content.Visibility = window.AutoHideOpen ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// When a dock window becomes auto-hidden, its content is collapsed; when it is pinned
        /// again, the content is shown. The handler above then reveals the content whenever the
        /// auto-hide panel slides out.
        /// </summary>
        private void OnDockWindowAutoHideChanged(object sender, System.Windows.RoutedEventArgs e) {
            DevComponents.WpfDock.DockWindow window = sender as DevComponents.WpfDock.DockWindow;
            System.Windows.FrameworkElement content = window.Content as System.Windows.FrameworkElement;
            if (content != null) {
                content.Visibility = !window.IsAutoHide ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The close goes through without asking when no busy scope is active. Otherwise a message
        /// dialog with a cancel button asks, and only a true result allows the close.
        /// </summary>
        private bool ConfirmClose() {
            if (BusyScope.GetActiveScopes().Count == 0) {
                return true;
            }
            MessageDialog dialog = new MessageDialog {
                DataContext = new MessageDialogViewModel {
                    Header = StringTable.Lookup(303954158),
                    Message = StringTable.Lookup(303954062),
                    CloseButtonText = StringTable.Lookup(303954214),
                    ShowCancelButton = true
                },
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Owner = this
            };
            return dialog.ShowDialog() == true;
        }

        /// <summary>
        /// A refused confirmation cancels the close before anything is saved. Otherwise the window
        /// bounds and dock layout are saved first, then the recent file list.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!this.ConfirmClose()) {
                e.Cancel = true;
                return;
            }
            this.SaveWindowState();
            RecentFiles.GetInstance().Save();
        }

        /// <summary>
        /// The saved bounds are clamped to the virtual screen before being applied. For example, on
        /// a 1920x1080 virtual screen with a saved X of 1600 and Width of 800, 1600 + 400 exceeds
        /// 1920, so X becomes 1120. A window more than half past the right or bottom edge is pulled
        /// fully back in, and a negative X or Y becomes 0.
        /// </summary>
        private void RestoreWindowState() {
            LorroZo.ApplicationWindowState state = AppState.GetWindowState();
            if (state != null) {
                state.Height = Math.Min(System.Windows.SystemParameters.VirtualScreenHeight, state.Height);
                state.Width = Math.Min(System.Windows.SystemParameters.VirtualScreenWidth, state.Width);
                if (state.Y + state.Height / 2d > System.Windows.SystemParameters.VirtualScreenHeight) {
                    state.Y = System.Windows.SystemParameters.VirtualScreenHeight - state.Height;
                }
                if (state.X + state.Width / 2d > System.Windows.SystemParameters.VirtualScreenWidth) {
                    state.X = System.Windows.SystemParameters.VirtualScreenWidth - state.Width;
                }
                state.X = Math.Max(0d, state.X);
                state.Y = Math.Max(0d, state.Y);
                base.Height = state.Height;
                base.Width = state.Width;
                base.Top = state.Y;
                base.Left = state.X;
                base.WindowState = state.WindowState;
            }
        }

        /// <summary>
        /// Only each dock window's auto-hide flag is restored. A null layout or a null entry keeps
        /// that window's XAML default.
        /// </summary>
        private void ApplyDockLayout() {
            LorroZo.ApplicationLayout layout = AppState.GetLayout();
            if (layout != null) {
                if (layout.DashboardLayout != null) {
                    this.DashboardWindow.IsAutoHide = layout.DashboardLayout.AutoHide;
                }
                if (layout.EditWindowLayout != null) {
                    this.EditWindow.IsAutoHide = layout.EditWindowLayout.AutoHide;
                }
                if (layout.WaypointsWindowLayout != null) {
                    this.WaypointsWindow.IsAutoHide = layout.WaypointsWindowLayout.AutoHide;
                }
                if (layout.LayersLayout != null) {
                    this.LayersWindow.IsAutoHide = layout.LayersLayout.AutoHide;
                }
            }
        }

        public void SaveWindowState() {
            // Bounds are written only when the window is not minimized and has a non-zero size.
            // The dock layout is written on every call.
            if (base.WindowState != System.Windows.WindowState.Minimized && base.Width != 0d && base.Height != 0d) {
                AppState.SetWindowState(new LorroZo.ApplicationWindowState {
                    X = base.Left,
                    Y = base.Top,
                    Width = base.Width,
                    Height = base.Height,
                    WindowState = base.WindowState
                });
            }
            AppState.SetLayout(new LorroZo.ApplicationLayout {
                DashboardLayout = this.CreateDockWindowLayout(this.DashboardSplit, this.DashboardWindow),
                EditWindowLayout = this.CreateDockWindowLayout(this.EditWindowSplit, this.EditWindow),
                WaypointsWindowLayout = this.CreateDockWindowLayout(this.WaypointsSplit, this.WaypointsWindow),
                LayersLayout = this.CreateDockWindowLayout(this.LayersSplit, this.LayersWindow)
            });
        }

        /// <summary>
        /// Position and size are read from the split panel that holds the window; the auto-hide
        /// flag is read from the window itself.
        /// </summary>
        private LorroZo.DockWindowLayout CreateDockWindowLayout(DevComponents.WpfDock.SplitPanel panel, DevComponents.WpfDock.DockWindow window) {
            return new LorroZo.DockWindowLayout {
                DockPosition = DevComponents.WpfDock.DockSite.GetDock(panel),
                Size = DevComponents.WpfDock.DockSite.GetDockSize(panel),
                AutoHide = window.IsAutoHide
            };
        }

        private void OnRibbonSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // The new tab is reported only when exactly one RibbonTab was added to the selection;
            // other selection changes are ignored.
            if (e.AddedItems != null && e.AddedItems.Count == 1 && e.AddedItems[0] is DevComponents.WpfRibbon.RibbonTab) {
                RibbonTabManager.GetInstance().SetCurrentTab((DevComponents.WpfRibbon.RibbonTab)e.AddedItems[0]);
            }
        }

        /// <summary>
        /// Selects and returns the first ribbon tab whose header equals header by case-sensitive
        /// string comparison, or returns null when none matches. The cast requires each tab header
        /// to be a string or null.
        /// </summary>
        public DevComponents.WpfRibbon.RibbonTab SelectRibbonTab(string header) {
            foreach (object item in this.MainRibbon.Items) {
                DevComponents.WpfRibbon.RibbonTab tab = item as DevComponents.WpfRibbon.RibbonTab;
                if (tab != null && (string)tab.Header == header) {
                    GongSolutions.Wpf.DragDrop.Utilities.ItemsControlExtensions.SetSelectedItem(this.MainRibbon, item);
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// The application menu is opened before the backstage item at index 1 is selected.
        /// ShowBackstageSave does the same with index 2, so both methods depend on the order of the
        /// backstage items.
        /// </summary>
        public void ShowBackstageOpen() {
            this.OpenApplicationMenu();
            DevComponents.WpfRibbon.Backstage backstage = this.AppMenu.BackstageTab as DevComponents.WpfRibbon.Backstage;
            GongSolutions.Wpf.DragDrop.Utilities.ItemsControlExtensions.SetSelectedItem(backstage, backstage.Items[1]);
        }

        public void ShowBackstageSave() {
            this.OpenApplicationMenu();
            DevComponents.WpfRibbon.Backstage backstage = this.AppMenu.BackstageTab as DevComponents.WpfRibbon.Backstage;
            GongSolutions.Wpf.DragDrop.Utilities.ItemsControlExtensions.SetSelectedItem(backstage, backstage.Items[2]);
        }

        public void OpenApplicationMenu() {
            this.AppMenu.IsPopupOpen = true;
        }
    }
}

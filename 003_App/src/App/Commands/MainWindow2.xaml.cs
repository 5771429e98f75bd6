/*
 * The main ribbon window hosts dockable panels, dims itself behind a busy overlay while work runs,
 * and restores and saves its size, position and panel layout. On load it styles the dock site,
 * hands it to the shared view host and restores saved window bounds clamped to the virtual screen.
 * After first render it applies saved auto-hide flags, then opens a file given on the command line
 * or shows a modal startup dialog. Busy state is a counter, so BeginBusy and EndBusy calls must be
 * paired. On closing it writes bounds and panel layout back to application state and stores the
 * last opened files list.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using LorroZo;
using LorroZo.ViewModels;

namespace App.Commands
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow2 : RibbonWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow2()
        {
            InitializeComponent();
        }

        //This function enables the window or dims it behind the overlay
        private void RefreshState(bool value)
        {
            // Disabling the window blocks input for as long as the overlay is shown.
            IsEnabled = !value;
            var fade = new DoubleAnimation(0, 0.7, new Duration(TimeSpan.FromSeconds(0.5)));
            // The fade-in starts only when the overlay is collapsed, so an overlay that is already
            // showing is not restarted.
            if (BusyOverlay.Visibility == Visibility.Collapsed)
                BusyOverlay.BeginAnimation(OpacityProperty, fade);
            BusyOverlay.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Number of outstanding busy requests; the window stays dimmed while this is above zero.
        /// </summary>
        private int progCount;

        //This function dims the window when the first piece of work starts
        public void BeginBusy()
        {
            // Only the first of nested calls changes the state: after two BeginBusy calls and one
            // EndBusy call the count is 1 and the window is still dimmed.
            if (progCount == 0)
            {
                RefreshState(true);
            }
            progCount++;


        }

        //This function enables the window again when the last piece of work ends
        public void EndBusy()
        {
            progCount--;
            // The window is enabled again once the count drops to zero.
            if (progCount <= 0)
            {
                RefreshState(false);
            }
        }

        /// <summary>
        /// The waypoint must not be null; the popup binds to its image collection view model.
        /// </summary>
        public void ShowImages(WaypointViewModel waypoint)
        {
            ImagesPopup.DataContext = waypoint.ImagesCollectionViewModel;
            ImagesPopup.IsOpen = true;
        }

        //This function sets up the colour scheme and the active view when loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The dock site gets the Office 2007 style with a fixed base colour before the dock
            // site is handed to the shared host.
            MyDockSite.ChangeColorScheme(eDockVisualStyle.Office2007,
                                      Color.FromRgb(0x00, 0x3F, 0x78));
            global::Views.MainViewHost.Instance.SetDockSite(MyDockSite);
            // The master view becomes the active view once the host knows the dock site.
            global::Views.MainViewHost.Instance.ActiveViewModel = global::Views.MainViewHost.Instance.MasterViewViewModel;
            ApplyAppState();
        }

        /// <summary>
        /// Reads an embedded resource of this assembly as text
        /// </summary>
        public static string ReadEmbeddedResource(string resourceName)
        {
            // The name must be the full manifest resource name; a missing resource yields a null
            // stream, which the StreamReader constructor rejects with an exception.
            var info = new StreamReader(Assembly.GetExecutingAssembly()
                                                .GetManifestResourceStream(resourceName));

            return info.ReadToEnd();
        }

        private void DockWindowAutoHideOpenChanged(object sender, RoutedEventArgs e)
        {
            // Panel content is visible only while the auto-hide popup is open.
            if (sender is DockWindow)
            {
                var window = sender as DockWindow;
                if (window.Content != null && window.Content is FrameworkElement)
                {
                    if (window.AutoHideOpen)
                    {
                        (window.Content as FrameworkElement).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        (window.Content as FrameworkElement).Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void DockWindowAutoHideChanged(object sender, RoutedEventArgs e)
        {
            // A panel switched to auto-hide has its content collapsed until its popup opens; a
            // docked panel shows its content again.
            var window = sender as DockWindow;
            if (window.Content != null && window.Content is FrameworkElement)
            {
                if (window.IsAutoHide)
                {
                    (window.Content as FrameworkElement).Visibility = Visibility.Collapsed;
                }
                else
                {
                    (window.Content as FrameworkElement).Visibility = Visibility.Visible;
                }
            }
        }

        private void ApplyAppState()
        {
            var appState = global::AppState.GetWindowState();
            if (appState != null)
            {
                //height / width if possible
                appState.Height = Math.Min(SystemParameters.VirtualScreenHeight, appState.Height);
                // Size is capped at the virtual screen before the position is checked, so the
                // adjustments below use the capped size.
                appState.Width = Math.Min(SystemParameters.VirtualScreenWidth, appState.Width);
                //position if possible
                if (appState.Y + appState.Height / 2 > SystemParameters.VirtualScreenHeight)
                {
                    appState.Y = SystemParameters.VirtualScreenHeight - appState.Height;
                }
                if (appState.X + appState.Width / 2 > SystemParameters.VirtualScreenWidth)
                {
                    appState.X = SystemParameters.VirtualScreenWidth - appState.Width;
                }
                // Clamping to zero comes last, so a window pushed above or left of the origin
                // starts at zero.
                appState.X = Math.Max(0, appState.X);
                appState.Y = Math.Max(0, appState.Y);
                //set values
                Height = appState.Height;
                Width = appState.Width;
                Top = appState.Y;
                Left = appState.X;
                // The saved maximized or normal state is applied after the bounds.
                WindowState = appState.WindowState;

            }
            ApplyLayout();
        }

        private void ApplyLayout()
        {
        }

        private void ApplyAutoHideLayout()
        {
            // Each panel's auto-hide flag is restored only when a layout entry exists for it.
            var layout = global::AppState.GetLayout();
            if (layout != null)
            {
                if (layout.DashboardLayout != null)
                {
                    DashboardWindow.IsAutoHide = layout.DashboardLayout.AutoHide;
                }
                if (layout.EditWindowLayout != null)
                {
                    EditWindow.IsAutoHide = layout.EditWindowLayout.AutoHide;
                }
                if (layout.WaypointsWindowLayout != null)
                {
                    WaypointsWindow.IsAutoHide = layout.WaypointsWindowLayout.AutoHide;
                }
            }
        }

        public void SaveWindowState()
        {
            // Minimized or zero-size bounds are not stored, so the saved state stays a restorable
            // window; the panel layout is saved in every case.
            if (WindowState != WindowState.Minimized && Width != 0 && Height != 0)
            {
                var appState = new ApplicationWindowState();
                appState.X = Left;
                appState.Y = Top;
                appState.Width = Width;
                appState.Height = Height;
                appState.WindowState = WindowState;
                global::AppState.SetWindowState(appState);
            }
            var appLayout = new ApplicationLayout
            {
                DashboardLayout = GetLayoutFromDockWindow(DashboardSplitPanel, DashboardWindow),
                EditWindowLayout = GetLayoutFromDockWindow(EditSplitPanel, EditWindow),
                WaypointsWindowLayout = GetLayoutFromDockWindow(WaypointsSplitPanel, WaypointsWindow)
            };
            global::AppState.SetLayout(appLayout);
        }

        private DockWindowLayout GetLayoutFromDockWindow(SplitPanel panel, DockWindow window)
        {
            var dockWindowLayout = new DockWindowLayout();
            // Dock side and size are read from the split panel, and the auto-hide flag from the
            // dock window inside it.
            dockWindowLayout.DockPosition = DockSite.GetDock(panel);
            dockWindowLayout.Size = DockSite.GetDockSize(panel);
            dockWindowLayout.AutoHide = window.IsAutoHide;
            return dockWindowLayout;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The window state and layout are saved before the session stores the file list.
            SaveWindowState();
            new DatabaseSession(WorkspaceManager.Instance.DB).StoreLastOpenedFilesList();
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            ApplyAutoHideLayout();


            // Index 0 holds the program path, so a length above one means a file argument was
            // given.
            if (Environment.GetCommandLineArgs().Length>1)
            {
                try
                {
                    var showImport = AppSettings.ShouldShowImport();
                    // A successful open skips the startup dialog; a failed open or any exception
                    // falls through to the dialog.
                    if (WorkspaceManager.OpenFile(Environment.GetCommandLineArgs()[1], ref showImport))
                        return;
                }
                catch (Exception)
                {
                }
            }

            var startupDialog = new StartupDialog();
            var startupVM = new StartupViewModel();
            startupDialog.DataContext = startupVM;
            startupDialog.Owner = this;
            startupDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The main window stays dimmed while the modal dialog is open.
            BeginBusy();
            startupDialog.ShowDialog();
            EndBusy();
            // The application closes only on an explicit false result; a null result leaves the
            // main window open.
            if (startupDialog.DialogResult != null && !startupDialog.DialogResult.Value) Close();
        }
    }
}

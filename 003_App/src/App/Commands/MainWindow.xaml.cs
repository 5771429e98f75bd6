/*
 * The main ribbon window. On load it styles the dock site, registers it with the main view host
 * and restores the saved size and position. After the first render it restores the auto-hide state
 * of the dock panels, then opens a workspace given on the command line or shows a modal startup
 * dialog. A counter lets nested BeginBusy/EndBusy pairs share one overlay that disables the
 * window. On closing it asks for confirmation when documents are open, then saves geometry and
 * layout and shuts the session down.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using GongSolutions.Wpf.DragDrop.Utilities;
using LorroZo;
namespace App.Commands
{
	public sealed partial class MainWindow : RibbonWindow
{
		/// <summary>
		/// Nesting depth of BeginBusy calls. The overlay is shown when the count goes from 0 to 1
		/// and hidden when it drops to 0 or below.
		/// </summary>
		private int busyCount;

		public MainWindow()
		{
			InitializeComponent();
		}

		private void SetBusyOverlay(bool isBusy)
		{
			// Disabling the whole window blocks input while busy.
			base.IsEnabled = !isBusy;
			DoubleAnimation doubleAnimation = new DoubleAnimation(0.0, 0.7, new Duration(TimeSpan.FromSeconds(0.5)));
			// The fade from 0 to 0.7 opacity over 0.5 s starts only when the overlay is currently
			// collapsed, so an overlay that is already visible keeps its opacity.
			if (busyOverlay.Visibility == Visibility.Collapsed)
			{
				busyOverlay.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
			}
			busyOverlay.Visibility = (isBusy ? Visibility.Visible : Visibility.Collapsed);
		}

		public void BeginBusy()
		{
			// Only the outermost call shows the overlay. For example, Begin, Begin, End leaves the
			// count at 1 with the overlay still up.
			if (busyCount == 0)
			{
				SetBusyOverlay(true);
			}
			busyCount++;
		}

		public void EndBusy()
		{
			// The check uses <= 0 rather than == 0, so the overlay is hidden whenever the count
			// reaches zero or goes below it.
			busyCount--;
			if (busyCount <= 0)
			{
				SetBusyOverlay(false);
			}
		}

		public void ShowImages(ImageViewHost host)
		{
			imagesDrawer.DataContext = host.ImagesCollectionViewModel;
			imagesDrawer.IsOpen = true;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			dockSite.ChangeColorScheme(eDockVisualStyle.VS2013Dark, Color.FromRgb(0, 63, 120));
			// The dock site is registered with the view host before the active view model is
			// assigned to it.
			global::Views.MainViewHost.Instance.SetDockSite(dockSite);
			global::Views.MainViewHost.Instance.ActiveViewModel = AppViewModelLocator.Instance.MasterViewViewModel;
			RestoreWindowState();
		}

		public static string ReadEmbeddedResource(string resourceName)
		{
			// Reads the whole named manifest resource of the executing assembly as text.
			return new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)).ReadToEnd();
		}

		private void OnAutoHideOpenChanged(object sender, RoutedEventArgs e)
		{
			// The content of a docked window is shown only while its auto-hide flyout is open, and
			// collapsed otherwise.
			if (sender is DockWindow)
			{
				DockWindow dockWindow = sender as DockWindow;
				if (dockWindow.Content != null && dockWindow.Content is FrameworkElement)
				{
					if (dockWindow.AutoHideOpen)
					{
						(dockWindow.Content as FrameworkElement).Visibility = Visibility.Visible;
					}
					else
					{
						(dockWindow.Content as FrameworkElement).Visibility = Visibility.Collapsed;
					}
				}
			}
		}

		private void OnAutoHideChanged(object sender, RoutedEventArgs e)
		{
			// The content is shown while the window is docked normally and collapsed once it is
			// switched to auto-hide. The sender is cast with as and used without a null check, so
			// it must be a DockWindow.
			DockWindow dockWindow = sender as DockWindow;
			if (dockWindow.Content != null && dockWindow.Content is FrameworkElement)
			{
				if (!dockWindow.IsAutoHide)
				{
					(dockWindow.Content as FrameworkElement).Visibility = Visibility.Visible;
				}
				else
				{
					(dockWindow.Content as FrameworkElement).Visibility = Visibility.Collapsed;
				}
			}
		}

		private bool ConfirmClose()
		{
			// With no open documents, closing needs no confirmation.
			if (ActiveDocuments.GetOpenDocuments().Count == 0)
			{
				return true;
			}
			bool? dialogResult = new CloseableDialog
			{
				DataContext = new MessageDialogData
				{
					Header = StringTable.Get(-543071072),
					Message = StringTable.Get(-543071104),
					CloseButtonText = StringTable.Get(-543070760),
					ShowCancelButton = true
				},
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Owner = this
			}.ShowDialog();
			// Cancelling or dismissing the dialog gives false or null, and both count as not
			// confirmed.
			return dialogResult == true;
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			// Cancelling the event keeps the window open. Saving and shutdown happen only after
			// confirmation.
			if (!ConfirmClose())
			{
				e.Cancel = true;
			}
			else
			{
				SaveWindowState();
				ApplicationSession.GetInstance().Shutdown();
			}
		}

		private void RestoreWindowState()
		{
			if (AppSettingsService.LoadWindowState() is ApplicationWindowState applicationWindowState)
			{
				// The saved geometry is clamped to the current virtual screen. If more than half
				// the window would lie past the bottom or right edge, the window is moved in.
				// Example: on a screen 1080 high, Y 900 with height 600 puts the midpoint at 1200,
				// so Y becomes 480.
				applicationWindowState.Height = Math.Min(SystemParameters.VirtualScreenHeight, applicationWindowState.Height);
				applicationWindowState.Width = Math.Min(SystemParameters.VirtualScreenWidth, applicationWindowState.Width);
				if (applicationWindowState.Y + applicationWindowState.Height / 2.0 > SystemParameters.VirtualScreenHeight)
				{
					applicationWindowState.Y = SystemParameters.VirtualScreenHeight - applicationWindowState.Height;
				}
				if (applicationWindowState.X + applicationWindowState.Width / 2.0 > SystemParameters.VirtualScreenWidth)
				{
					applicationWindowState.X = SystemParameters.VirtualScreenWidth - applicationWindowState.Width;
				}
				// Negative positions are pulled back to 0 after the edge checks.
				applicationWindowState.X = Math.Max(0.0, applicationWindowState.X);
				applicationWindowState.Y = Math.Max(0.0, applicationWindowState.Y);
				base.Height = applicationWindowState.Height;
				base.Width = applicationWindowState.Width;
				base.Top = applicationWindowState.Y;
				base.Left = applicationWindowState.X;
				// Size and position are set before WindowState, so a maximized window still has
				// normal bounds to return to.
				base.WindowState = applicationWindowState.WindowState;
			}
		}
		private void RestoreLayout()
		{
			// Only the auto-hide flag of each stored panel layout is applied here; the saved
			// position and size are not. A missing entry leaves that window as it is.
			if (AppSettingsService.LoadLayout() is ApplicationLayout applicationLayout)
			{
				if (applicationLayout.DashboardLayout != null)
				{
					dashboardWindow.IsAutoHide = applicationLayout.DashboardLayout.AutoHide;
				}
				if (applicationLayout.EditWindowLayout != null)
				{
					editWindow.IsAutoHide = applicationLayout.EditWindowLayout.AutoHide;
				}
				if (applicationLayout.WaypointsWindowLayout != null)
				{
					waypointsWindow.IsAutoHide = applicationLayout.WaypointsWindowLayout.AutoHide;
				}
				if (applicationLayout.LayersLayout != null)
				{
					layersWindow.IsAutoHide = applicationLayout.LayersLayout.AutoHide;
				}
			}
		}

		public void SaveWindowState()
		{
			// Geometry is skipped when the window is minimized or zero-sized, so the last stored
			// geometry is kept. The layout is saved in every case.
			if (base.WindowState != WindowState.Minimized && base.Width != 0.0 && base.Height != 0.0)
			{
				AppSettingsService.SaveWindowState(new ApplicationWindowState
				{
					X = base.Left,
					Y = base.Top,
					Width = base.Width,
					Height = base.Height,
					WindowState = base.WindowState
				});
			}
			AppSettingsService.SaveLayout(new ApplicationLayout
			{
				DashboardLayout = CreateDockLayout(dashboardPanel, dashboardWindow),
				EditWindowLayout = CreateDockLayout(editPanel, editWindow),
				WaypointsWindowLayout = CreateDockLayout(waypointsPanel, waypointsWindow),
				LayersLayout = CreateDockLayout(layersPanel, layersWindow)
			});
		}

		private DockWindowLayout CreateDockLayout(SplitPanel panel, DockWindow window)
		{
			// Position and size come from the split panel's attached dock properties; the
			// auto-hide flag comes from its dock window.
			return new DockWindowLayout
			{
				DockPosition = DockSite.GetDock(panel),
				Size = DockSite.GetDockSize(panel),
				AutoHide = window.IsAutoHide
			};
		}

		private void OnContentRendered(object sender, EventArgs e)
		{
			// This runs after the first render, so the layout is restored and the startup dialog
			// appears over a visible window.
			RestoreLayout();
			// The first argument after the program path is taken as a workspace path. If it opens,
			// the startup dialog is skipped. A false result or any exception falls through to the
			// dialog.
			if (Environment.GetCommandLineArgs().Length > 1)
			{
				try
				{
					if (WorkspaceManager.OpenExistingWorkspace(Environment.GetCommandLineArgs()[1]))
					{
						return;
					}
				}
				catch (Exception)
				{
				}
			}
			StartupDialog startupDialog = new StartupDialog();
			StartupViewModel startupViewModel = new StartupViewModel();
			startupDialog.DataContext = startupViewModel;
			startupDialog.Owner = this;
			startupDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			// The busy overlay covers the main window while the modal dialog is open.
			BeginBusy();
			startupDialog.ShowDialog();
			EndBusy();
			// Only an explicit false result closes the main window; a null result leaves it open.
			if (startupDialog.DialogResult.HasValue && !startupDialog.DialogResult.Value)
			{
				Close();
			}
		}

		private void OnRibbonSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only a single newly added item that is a RibbonTab is forwarded to the tab manager.
			if (e.AddedItems != null && e.AddedItems.Count == 1 && e.AddedItems[0] is RibbonTab)
			{
				RibbonTabManager.Instance.OnTabSelected((RibbonTab)e.AddedItems[0]);
			}
		}

		public RibbonTab FindRibbonTab(string header)
		{
			// Headers are matched by exact string comparison. The first match is also selected
			// before it is returned, and null means there was no match.
			foreach (object item in ribbon.Items)
			{
				if (item is RibbonTab && (string)((RibbonTab)item).Header == header)
				{
					ribbon.SetSelectedItem(item);
					return (RibbonTab)item;
				}
			}
			return null;
		}

		public void SelectBackstageItemOne()
		{
			OpenBackstage();
			// Opens the application menu popup, then selects the backstage item at index 1.
			// SelectBackstageItemTwo does the same with index 2.
			ItemsControl element = (object)applicationMenu.BackstageTab as Backstage;
			element.SetSelectedItem(element.Items[1]);
		}

		public void SelectBackstageItemTwo()
		{
			OpenBackstage();
			ItemsControl element = (object)applicationMenu.BackstageTab as Backstage;
			element.SetSelectedItem(element.Items[2]);
		}

		public void OpenBackstage()
		{
			applicationMenu.IsPopupOpen = true;
		}
}

}

/*
 * Holds an overlay layer with shared frozen drawing resources, plus two weak event managers that
 * relay mouse-down and mouse-move events from a GeoPlotterVisualProvider. Listeners subscribe
 * through the managers' static methods, which hold them only weakly. A listener that is no longer
 * referenced can therefore be collected without unsubscribing.
 */
using System.Windows;
using System.Windows.Media;

using LorroZo.UserControls;
using LorroZo.ViewModels;

public sealed class ProjectOverlayLayer : ThumbnailProvider {
	private static readonly Brush TextBrush;
	private static readonly Pen BorderPen;
	private readonly ProjectViewModel _projectViewModel;

	/// <summary>
	/// Freezing makes the brush and pen immutable, so all instances and threads can share them.
	/// </summary>
	static ProjectOverlayLayer() {
		TextBrush = new SolidColorBrush(Colors.White) { Opacity = .85 };
		TextBrush.Freeze();
		BorderPen = new Pen(Brushes.DarkGray, 0.5);
		BorderPen.Freeze();
	}

	public ProjectOverlayLayer(ProjectViewModel projectViewModel) {
		_projectViewModel = projectViewModel;
	}

	/// <summary>
	/// No thumbnail image is supplied.
	/// </summary>
	public override ImageSource ImageSource => null;
}

internal sealed class GeoPlotterMouseDownManager : WeakEventManager {
	/// <summary>
	/// Lazily creates one manager for this type and registers it with WeakEventManager, so later
	/// calls reuse it.
	/// </summary>
	private static GeoPlotterMouseDownManager CurrentManager {
		get {
			var managerType = typeof(GeoPlotterMouseDownManager);
			var manager = (GeoPlotterMouseDownManager)GetCurrentManager(managerType);

			if (manager == null) {
				manager = new GeoPlotterMouseDownManager();
				SetCurrentManager(managerType, manager);
			}

			return manager;
		}
	}

	public static void SubscribeListener(GeoPlotterVisualProvider source, IWeakEventListener listener) {
		CurrentManager.ProtectedAddListener(source, listener);
	}

	public static void UnsubscribeListener(GeoPlotterVisualProvider source, IWeakEventListener listener) {
		CurrentManager.ProtectedRemoveListener(source, listener);
	}

	/// <summary>
	/// WeakEventManager calls this when a source gets its first listener; only then is the
	/// provider's event hooked.
	/// </summary>
	protected override void StartListening(object source) {
		var provider = source as GeoPlotterVisualProvider;
		provider.GeoPlotterVisualMouseDown += OnGeoPlotterVisualMouseDown;
	}

	protected override void StopListening(object source) {
		var provider = source as GeoPlotterVisualProvider;
		provider.GeoPlotterVisualMouseDown -= OnGeoPlotterVisualMouseDown;
	}

	/// <summary>
	/// Forwards each raised event to the weak listeners registered for the sender.
	/// </summary>
	private void OnGeoPlotterVisualMouseDown(object sender, ViewportEventArgs e) {
		DeliverEvent(sender, e);
	}
}

internal sealed class GeoPlotterMouseMovedManager : WeakEventManager {
	private static GeoPlotterMouseMovedManager CurrentManager {
		get {
			var managerType = typeof(GeoPlotterMouseMovedManager);
			var manager = (GeoPlotterMouseMovedManager)GetCurrentManager(managerType);

			if (manager == null) {
				manager = new GeoPlotterMouseMovedManager();
				SetCurrentManager(managerType, manager);
			}

			return manager;
		}
	}

	public static void SubscribeListener(GeoPlotterVisualProvider source, IWeakEventListener listener) {
		CurrentManager.ProtectedAddListener(source, listener);
	}

	public static void UnsubscribeListener(GeoPlotterVisualProvider source, IWeakEventListener listener) {
		CurrentManager.ProtectedRemoveListener(source, listener);
	}

	/// <summary>
	/// Hooks the mouse-move event the same way the mouse-down manager does, once for each source
	/// that has listeners.
	/// </summary>
	protected override void StartListening(object source) {
		var provider = source as GeoPlotterVisualProvider;
		provider.GeoPlotterVisualMouseMoved += OnGeoPlotterVisualMouseMoved;
	}

	protected override void StopListening(object source) {
		var provider = source as GeoPlotterVisualProvider;
		provider.GeoPlotterVisualMouseMoved -= OnGeoPlotterVisualMouseMoved;
	}

	private void OnGeoPlotterVisualMouseMoved(object sender, ViewportEventArgs e) {
		DeliverEvent(sender, e);
	}
}

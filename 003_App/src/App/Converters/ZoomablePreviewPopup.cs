/*
 * Shows an image preview in a popup that is centred over the main window and can be zoomed with
 * the mouse wheel. Once loaded, it listens weakly to its view model's property changes and
 * re-centres when the "EncPosChanged" notification arrives. Opening refreshes the image binding,
 * re-centres, and tells the main window; closing tells the main window too. Wheel zooming animates
 * a ScaleTransform on the preview grid and keeps the target scale in a field until the animation
 * ends.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using DevComponents.WPF.Controls;
using System.ComponentModel;
using System.Windows.Controls.Primitives;



namespace App.Converters{
	public sealed class ZoomablePreviewPopup : System.Windows.Controls.Primitives.Popup, System.Windows.Markup.IComponentConnector{

        #region Member Variables

        /// <summary>
        /// Held in a field so the handler stays reachable for as long as the popup exists, because
        /// the weak event manager does not keep the listener alive by itself.
        /// </summary>
        private WeakEventListener<global::System.ComponentModel.PropertyChangedEventArgs> _propertyChangedListener;

        /// <summary>
        /// Target scale of the running zoom animation, or null when no animation is running.
        /// </summary>
        private double? _zoomLevel;

        internal global::System.Windows.Controls.Grid PreviewGrid;

        internal global::System.Windows.Controls.Image PreviewImage;

		private bool _contentLoaded;

        #endregion

		public ZoomablePreviewPopup() {
            this.InitializeComponent();
            this.Loaded += (sender, e) => {
                if (this.DataContext != null) {
                    var viewModel = this.DataContext as PreviewViewModel;
                    // Subscribing through the weak event manager lets the view model raise changes
                    // without holding the popup alive.
                    _propertyChangedListener = new WeakEventListener<global::System.ComponentModel.PropertyChangedEventArgs>(this.UpdatePos);
                    PropertyChangedEventManager.AddListener((INotifyPropertyChanged)viewModel, (IWeakEventListener)this._propertyChangedListener, string.Empty);
                    this.PlaceInMiddleOfScreen();
                }
            };
			this.Opened += HandlePopupOpenedState;
            this.Closed += HandlePopupClosedState;
        }

		private void HandlePopupOpenedState(object sender, EventArgs e) { 
			// Refreshes the image source before sizing, because the placement maths reads
			// Source.Width and Source.Height.
			this.PreviewImage.GetBindingExpression(Image.SourceProperty).UpdateTarget();
            this.PlaceInMiddleOfScreen();

			(System.Windows.Application.Current.MainWindow as Views.MainWindow2).OnPreviewPopupOpened();
        }

        private void HandlePopupClosedState(object sender, EventArgs e) {
			(System.Windows.Application.Current.MainWindow as Views.MainWindow2).OnPreviewPopupClosed();
		}

        private void UpdatePos(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "EncPosChanged") {
                this.PlaceInMiddleOfScreen();
            }
        }

        /// <summary>
        /// Nothing changes when there is no image. The grid height is set to half the screen
        /// height, and the margins pad the image out to 85% of the screen in each direction. For a
        /// 1920x1080 screen and a 1.5 ratio image: height 540, width 810, X_SIDE=(1632-810)/2=411,
        /// Y_SIDE=(918-540)/2=189.
        /// </summary>
        private void PlaceInMiddleOfScreen() {
            if (this.PreviewImage.Source != null) {
                var imageRatio = this.PreviewImage.Source.Width / this.PreviewImage.Source.Height;
                this.PlacementTarget = System.Windows.Application.Current.MainWindow as System.Windows.UIElement;
                this.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
                this.PreviewGrid.Height = System.Windows.SystemParameters.PrimaryScreenHeight / 2.0d;
                double X_SIDE = (System.Windows.SystemParameters.PrimaryScreenWidth * 0.85d - this.PreviewGrid.Height * imageRatio) / 2.0d;
                double Y_SIDE = (System.Windows.SystemParameters.PrimaryScreenHeight * 0.85d - this.PreviewGrid.Height) / 2.0d;
                this.PreviewGrid.Margin = new System.Windows.Thickness(X_SIDE, Y_SIDE, X_SIDE, Y_SIDE);
            }
        }

        /// <summary>
        /// a is the current scale and b is the wheel delta. Zooming in multiplies the scale by 1.1
        /// only if the grid's layout size, which ignores the render transform, times the new scale
        /// stays under 85% of the screen. Zooming out divides by 1.1 but never below 1, so from
        /// 1.21 the scale goes to 1.1, while 1.05 stays at 1.05.
        /// </summary>
        private double GetZoomLevel(double a, double b) {
            if (b > 0d && this.PreviewGrid.ActualWidth * a * 1.1 < System.Windows.SystemParameters.PrimaryScreenWidth * 0.85 && this.PreviewGrid.ActualHeight * a * 1.1 < System.Windows.SystemParameters.PrimaryScreenHeight * 0.85)
            {
                return a * 1.1;
            }
            else if (b < 0d && a * (1d/1.1d) >= 1d) {
                return a * (1d / 1.1d);
            }
            else {
                return a;
            }
        }

        private void PreviewImage_MouseWheel(object sender, MouseWheelEventArgs e) {
            var transform = this.PreviewGrid.RenderTransform as ScaleTransform;
            // While an animation runs, ScaleX returns the animated value partway through, so
            // successive wheel ticks build on the stored target instead.
            var newZoomLevel = (this._zoomLevel == null) ? this.GetZoomLevel(transform.ScaleX, e.Delta) : this.GetZoomLevel(this._zoomLevel.Value, e.Delta);

            this._zoomLevel = newZoomLevel;
            var scaleAnimation = new System.Windows.Media.Animation.DoubleAnimation {
                From = transform.ScaleX, To = newZoomLevel, Duration = System.TimeSpan.FromMilliseconds(250), FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop, EasingFunction = new System.Windows.Media.Animation.ExponentialEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut }
            };

            scaleAnimation.Completed += new EventHandler(this.HandleZoomAnimationCompleted);

            transform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnimation, HandoffBehavior.SnapshotAndReplace);
            transform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnimation, HandoffBehavior.SnapshotAndReplace);
            // The animation uses FillBehavior.Stop, so these local values are what remains once it
            // ends.
            transform.ScaleX = newZoomLevel;
            transform.ScaleY = newZoomLevel;
            e.Handled = true;
        }

        /// <summary>
        /// Clears the stored target so the next wheel tick reads ScaleX directly.
        /// </summary>
        private void HandleZoomAnimationCompleted(object sender, EventArgs e) {
            this._zoomLevel = null;
        }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
			System.Uri resourceLocater = new System.Uri("/LorroZo;component/advancedrasterencoverlay.xaml", System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            // Id 1 is the grid and id 2 is the image, which also gets the wheel handler.
            switch (connectionId)
            {
            case 1:
            this.PreviewGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.PreviewImage = ((System.Windows.Controls.Image)(target));
            this.PreviewImage.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.PreviewImage_MouseWheel);
            return;
            }
            this._contentLoaded = true;
        }
	}
}

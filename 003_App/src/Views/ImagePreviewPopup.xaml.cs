/*
 * Shows a preview image in a popup centred on the main window and lets the mouse wheel zoom it.
 * After loading, the popup listens weakly to the PreviewViewModel and re-sizes its content grid
 * whenever ImagePath changes. Opening refreshes the image binding, sizes the grid and tells
 * MainWindow2, and closing tells MainWindow2 as well. Zoom steps by a factor of 1.1 with a short
 * eased animation, and _zoom carries the target scale while an animation is still running.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Views
{
    public sealed partial class ImagePreviewPopup : Popup
    {
        /// <summary>
        /// The event manager holds listeners weakly, so this field keeps the listener alive as long
        /// as the popup.
        /// </summary>
        private WeakEventListener<PropertyChangedEventArgs> _pcem;
        /// <summary>
        /// Holds the target scale while an animation runs and is reset to null when it completes.
        /// </summary>
        private System.Nullable<double> _zoom;

        public ImagePreviewPopup()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {
                if (this.DataContext != null)
                {
                    PreviewViewModel vm = this.DataContext as PreviewViewModel;
                    _pcem = new WeakEventListener<PropertyChangedEventArgs>((o, e2) =>
                    {
                        if (e2.PropertyName == "ImagePath")
                        {
                            UpdateImageSizeForSource();
                        }

                    });
                    // An empty property name subscribes to every property change; the handler
                    // itself filters for ImagePath.
                    PropertyChangedEventManager.AddListener((INotifyPropertyChanged)vm, _pcem, string.Empty);
                    UpdateImageSizeForSource();
                }
            };
            Opened += (sender, args) =>
            {
                // Re-reading the bound source first means the size below is computed from the
                // current image.
                PreviewImage.GetBindingExpression(Image.SourceProperty).UpdateTarget();
                UpdateImageSizeForSource();
                (Application.Current.MainWindow as MainWindow2).OnPreviewPopupOpened();
            };
            Closed += (sender, args) =>
            {
                (Application.Current.MainWindow as MainWindow2).OnPreviewPopupClosed();
            };
        }

        private void UpdateImageSizeForSource()
        {
            if (PreviewImage.Source != null)
            {
                double aspectRatio = PreviewImage.Source.Width / PreviewImage.Source.Height;

                this.PlacementTarget = Application.Current.MainWindow;
                this.Placement = PlacementMode.Center;

                ContentGrid.Height = SystemParameters.PrimaryScreenHeight / 2;
                // The grid is half the screen height, and the margins centre it in 85% of the
                // screen. On a 1920x1080 screen with a 16:9 image, the height is 540, the side
                // margins are (1632 - 960) / 2 = 336 and the top and bottom margins are (918 -
                // 540) / 2 = 189.
                double width = (SystemParameters.PrimaryScreenWidth * 0.85 - ContentGrid.Height * aspectRatio) / 2;
                double height = (SystemParameters.PrimaryScreenHeight * 0.85 - ContentGrid.Height) / 2;

                ContentGrid.Margin = new Thickness(width, height, width, height);
            }
        }

        private double Zoom(double scale, double delta)
        {
            // Zooming in is allowed only while the grid scaled by 1.1 still fits within 85% of the
            // screen in both directions. With a 960x540 grid at scale 1, this gives 1056x594 and
            // returns 1.1.
            if (delta > 0
                && ContentGrid.ActualWidth * scale * 1.1 < SystemParameters.PrimaryScreenWidth * 0.85
                && ContentGrid.ActualHeight * scale * 1.1 < SystemParameters.PrimaryScreenHeight * 0.85)
            {
                return scale * 1.1;
            }
            // Zooming out never goes below 1. At a scale of 1.05, dividing by 1.1 gives about
            // 0.95, so the scale stays 1.05.
            if (delta < 0 && scale * (1.0 / 1.1) >= 1)
            {
                return scale * (1.0 / 1.1);
            }
            return scale;
        }

        /// <summary>
        /// Handle the mouse scroll wheel to apply zoom.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScaleTransform st = ContentGrid.RenderTransform as ScaleTransform;
            // While an animation runs, ScaleX holds the animated in-between value, so repeated
            // wheel ticks build on the pending target in _zoom instead.
            double scale = (!_zoom.HasValue)
                           ? Zoom(st.ScaleX, e.Delta)
                           : Zoom(_zoom.Value, e.Delta);
            _zoom = scale;
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = st.ScaleX,
                To = scale,
                Duration = TimeSpan.FromMilliseconds(250.0),
                FillBehavior = FillBehavior.Stop,
                EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut }
            };
            animation.Completed += (s, ee) =>
            {
                _zoom = null;
            };
            // Because of FillBehavior.Stop, the animation ends on the local values set next, so
            // the final scale remains after it stops.
            st.BeginAnimation(ScaleTransform.ScaleXProperty, animation, HandoffBehavior.SnapshotAndReplace);
            st.BeginAnimation(ScaleTransform.ScaleYProperty, animation, HandoffBehavior.SnapshotAndReplace);
            st.ScaleX = scale;
            st.ScaleY = scale;
            e.Handled = true;
        }
    }
}

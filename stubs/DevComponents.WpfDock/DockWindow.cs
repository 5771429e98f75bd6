// Stand-in for DevComponents.WpfDock.DockWindow: a plain TabItem (header and content) with the docking
// switches, auto-hide state, close and the Selected/Activated/Closed/auto-hide events the App uses.
// The plain control never floats.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfDock
{
    public class DockWindow : TabItem
    {
        public static readonly DependencyProperty IsAutoHideProperty = DependencyProperty.Register(
            "IsAutoHide", typeof(bool), typeof(DockWindow), new PropertyMetadata(false, OnIsAutoHideChanged));

        public static readonly DependencyProperty AutoHideOpenProperty = DependencyProperty.Register(
            "AutoHideOpen", typeof(bool), typeof(DockWindow), new PropertyMetadata(false, OnAutoHideOpenChanged));

        public static readonly RoutedEvent AutoHideChangedEvent = EventManager.RegisterRoutedEvent(
            "AutoHideChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));

        public static readonly RoutedEvent AutoHideOpenChangedEvent = EventManager.RegisterRoutedEvent(
            "AutoHideOpenChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));

        public static readonly RoutedEvent ActivatedEvent = EventManager.RegisterRoutedEvent(
            "Activated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));

        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent(
            "Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockWindow));

        public bool CanDockTop { get; set; } = true;
        public bool CanDockBottom { get; set; } = true;
        public bool CanDockLeft { get; set; } = true;
        public bool CanDockRight { get; set; } = true;
        public bool CanFloat { get; set; } = true;
        public bool CanClose { get; set; } = true;
        public Visibility CloseButtonVisibility { get; set; } = Visibility.Visible;
        public object Image { get; set; }

        public bool IsFloating
        {
            get { return false; }
        }

        public bool IsAutoHide
        {
            get { return (bool)GetValue(IsAutoHideProperty); }
            set { SetValue(IsAutoHideProperty, value); }
        }

        public bool AutoHideOpen
        {
            get { return (bool)GetValue(AutoHideOpenProperty); }
            set { SetValue(AutoHideOpenProperty, value); }
        }

        /// <summary>
        /// The group the window is a tab of, or null while it stands on its own.
        /// </summary>
        public DockWindowGroup ParentGroup
        {
            get { return Parent as DockWindowGroup; }
        }

        public event RoutedEventHandler AutoHideChanged
        {
            add { AddHandler(AutoHideChangedEvent, value); }
            remove { RemoveHandler(AutoHideChangedEvent, value); }
        }

        public event RoutedEventHandler AutoHideOpenChanged
        {
            add { AddHandler(AutoHideOpenChangedEvent, value); }
            remove { RemoveHandler(AutoHideOpenChangedEvent, value); }
        }

        public event RoutedEventHandler Selected
        {
            add { AddHandler(Selector.SelectedEvent, value); }
            remove { RemoveHandler(Selector.SelectedEvent, value); }
        }

        public event RoutedEventHandler Activated
        {
            add { AddHandler(ActivatedEvent, value); }
            remove { RemoveHandler(ActivatedEvent, value); }
        }

        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        /// <summary>
        /// Takes the window out of its group, then raises Closed.
        /// </summary>
        public void Close()
        {
            ParentGroup?.Items.Remove(this);
            RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if ((bool)e.NewValue)
                RaiseEvent(new RoutedEventArgs(ActivatedEvent, this));
        }

        private static void OnIsAutoHideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (DockWindow)d;
            window.RaiseEvent(new RoutedEventArgs(AutoHideChangedEvent, window));
        }

        private static void OnAutoHideOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (DockWindow)d;
            window.RaiseEvent(new RoutedEventArgs(AutoHideOpenChangedEvent, window));
        }
    }
}

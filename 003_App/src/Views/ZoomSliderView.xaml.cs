using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Views
{
    public sealed class ZoomSliderView : UserControl, System.Windows.Markup.IComponentConnector
    {
        public static DependencyProperty ZoomChangedProperty = DependencyProperty.Register(
            StringTable.Lookup(303882287), 
            typeof(ICommand), 
            typeof(ZoomSliderView));

        public ICommand ZoomChanged
        {
            get { return (ICommand)GetValue(ZoomChangedProperty); }
            set { SetValue(ZoomChangedProperty, value); }
        }

        DispatcherTimer repeatTimer; bool isMouseDown;

        public ZoomSliderView()
        {
            this.InitializeComponent();
            repeatTimer = new DispatcherTimer(DispatcherPriority.Normal);
            repeatTimer.Tick += OnTimerTick;
            repeatTimer.Interval = TimeSpan.FromMilliseconds(100);
            AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseDown), true);
            AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseUp), true);
        }

        void OnMouseDown(object a, MouseButtonEventArgs d)
        {
            isMouseDown = true;
            repeatTimer.Start();
        }

        void OnTimerTick(object a, EventArgs d)
        {
            if (isMouseDown && ZoomChanged != null)
                ZoomChanged.Execute(ZoomSlider.Value);
        }

        void OnMouseUp(object a, MouseButtonEventArgs d)
        {
            isMouseDown = false;
            ZoomSlider.Value = 0;
            if (repeatTimer != null) repeatTimer.Stop();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded) return;
            contentLoaded = true;
            var resourceLocater = new Uri(StringTable.Lookup(303882301), UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int a, object d)
        {
            if (a == 1) this.ZoomSlider = ((System.Windows.Controls.Slider)(d));
            else this.contentLoaded = true;
        }

        internal Slider ZoomSlider; bool contentLoaded;
    }
}

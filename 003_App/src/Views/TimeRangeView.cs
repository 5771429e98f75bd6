namespace Views {
    public sealed class TimeRangeView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private MosaicSegmentViewModel segment;
        private readonly WeakEventListener<System.ComponentModel.PropertyChangedEventArgs> segmentPropertyChangedHandler;
        internal AC.AvalonControlsLibrary.Controls.RangeSlider rangeSlider;
        private bool contentLoaded;
        public TimeRangeView() {
            this.InitializeComponent();
            this.rangeSlider.RangeSelectionChanged += new AC.AvalonControlsLibrary.Controls.RangeSelectionChangedEventHandler(this.OnRangeSelectionChanged);
            this.DataContextChanged += delegate(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
                if (e.NewValue is MosaicSegmentViewModel) {
                    if (segment != null) {
                        System.ComponentModel.PropertyChangedEventManager.RemoveListener(((System.ComponentModel.INotifyPropertyChanged)(segment)), segmentPropertyChangedHandler, string.Empty);
                    }
                    segment = e.NewValue as MosaicSegmentViewModel;
                    rangeSlider.RangeStart = ((long)(segment.StartTimeMS));
                    rangeSlider.RangeStop = ((long)(segment.EndTimeMS));
                    rangeSlider.SetSelectedRange(((long)(segment.VisibleStartTimeMS)), ((long)(segment.VisibleEndTimeMS)));
                    System.ComponentModel.PropertyChangedEventManager.AddListener(((System.ComponentModel.INotifyPropertyChanged)(segment)), segmentPropertyChangedHandler, string.Empty);
                }
            };
            this.segmentPropertyChangedHandler = new WeakEventListener<System.ComponentModel.PropertyChangedEventArgs>(delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
                if (((e.PropertyName == ResourceStrings.Lookup(-904151068)) 
                            && (segment.VisibleStartTimeMS != rangeSlider.RangeStartSelected)) 
                            || ((e.PropertyName == ResourceStrings.Lookup(-904151091)) 
                            && (segment.VisibleEndTimeMS != rangeSlider.RangeStopSelected))) {
                    rangeSlider.SetSelectedRange(((long)(segment.VisibleStartTimeMS)), ((long)(segment.VisibleEndTimeMS)));
                }
                if (((e.PropertyName == ResourceStrings.Lookup(-904151084)) 
                            && (segment.StartTimeMS != rangeSlider.RangeStart))) {
                    rangeSlider.RangeStart = ((long)(segment.StartTimeMS));
                }
                if (((e.PropertyName == ResourceStrings.Lookup(-904151238)) 
                            && (segment.EndTimeMS != rangeSlider.RangeStop))) {
                    rangeSlider.RangeStop = ((long)(segment.EndTimeMS));
                }
            });
        }
        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
        }
        private void OnRangeSelectionChanged(object sender, AC.AvalonControlsLibrary.Controls.RangeSelectionChangedEventArgs e) {
            if (segment != null) {
                segment.fsj(((int)(e.NewRangeStart)), ((int)(e.NewRangeStop)));
            }
        }
        
        private void OnResetRangeClick(object sender, System.Windows.RoutedEventArgs e) {
            if (segment != null) {
                rangeSlider.SetSelectedRange(((long)(segment.StartTimeMS)), ((long)(segment.EndTimeMS)));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this.contentLoaded) {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(ResourceStrings.Lookup(-904151286), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.rangeSlider = ((AC.AvalonControlsLibrary.Controls.RangeSlider)(target));
                return;
            }
            this.contentLoaded = true;
        }
    }
}

namespace Views
{
    using AC.AvalonControlsLibrary.Controls;
    using LorroZo.ViewModels.Mosaic;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for MosaicSegmentControl.xaml
    /// </summary>
    public sealed class MosaicSegmentView : UserControl, IComponentConnector
    {
        private MosaicSegmentViewModel viewModel;
        private readonly WeakEventListener<System.ComponentModel.PropertyChangedEventArgs> propertyChangedListener;
        internal RangeSlider rangeSlider;
        private bool _contentLoaded;

        public MosaicSegmentView()
        {
            InitializeComponent();


            rangeSlider.RangeSelectionChanged += (sender, e) =>
            {
                viewModel?.update_visible_range((int)e.NewRangeStart, (int)e.NewRangeStop);
            };

            this.DataContextChanged += OnDataContextChanged;


            propertyChangedListener = new WeakEventListener<System.ComponentModel.PropertyChangedEventArgs>(OnViewModelPropertyChanged);
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue is MosaicSegmentViewModel)
            {
                if (viewModel != null)
                {
                    PropertyChangedEventManager.RemoveListener(viewModel, propertyChangedListener, string.Empty);
                }


                viewModel = e.NewValue as MosaicSegmentViewModel;
                rangeSlider.RangeStart = viewModel.StartTimeMS;
                rangeSlider.RangeStop = viewModel.EndTimeMS;
                rangeSlider.SetSelectedRange(viewModel.VisibleStartTimeMS, viewModel.VisibleEndTimeMS);
                PropertyChangedEventManager.AddListener(viewModel, propertyChangedListener, string.Empty);
            }

        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MosaicSegmentViewModel.VisibleStartTimeMS) && viewModel.VisibleStartTimeMS != rangeSlider.RangeStartSelected ||
                e.PropertyName == nameof(MosaicSegmentViewModel.VisibleEndTimeMS) && viewModel.VisibleEndTimeMS != rangeSlider.RangeStopSelected)
            {
                rangeSlider.SetSelectedRange(viewModel.VisibleStartTimeMS, viewModel.VisibleEndTimeMS);
            }
            if (e.PropertyName == nameof(MosaicSegmentViewModel.StartTimeMS) && viewModel.StartTimeMS != rangeSlider.RangeStart)
            {
                rangeSlider.RangeStart = viewModel.StartTimeMS;
            }
            if (e.PropertyName == nameof(MosaicSegmentViewModel.EndTimeMS) && viewModel.EndTimeMS != rangeSlider.RangeStop)
            {
                rangeSlider.RangeStop = viewModel.EndTimeMS;
            }
        }

        private void OnResetRange(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                rangeSlider.SetSelectedRange(viewModel.StartTimeMS, viewModel.EndTimeMS);
            }
        }




        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/LorroZo;V2.2.60.0;component/ui/controls/mosaiccontrol/mosaicsegmentcontrol.xaml",
                                                        System.UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateHandler(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.rangeSlider = ((AC.AvalonControlsLibrary.Controls.RangeSlider)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

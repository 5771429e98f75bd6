/*
 * Binds a hardness layer's filter and display settings. Contrast, brightness and depth
 * compensation are pushed into the layer's settings and applied at once. The min and max sliders
 * are staged locally and reach the layer only through ApplyRange. Every write to the layer is
 * followed by running a new HardnessLayerUpdater's update action. When a layer is given, value and
 * depth histograms are built. Layer update events refresh both histograms and raise change
 * notifications for four names from the string table.
 */
using LorroZo;

public sealed class HardnessFilterViewModel : ViewModelBase2
{
    private bool showBrightness = false;
    private WeakEventListener<HardnessUpdatedArgs> hardnessLayerListener;
    private HardnessLayer hardnessLayer;
    private double maxValueSlider;
    private double minValueSlider;
    private int depthCompensation;
    private double contrastValue;
    private double brightnessValue;
    private HardnessHistogram valueHistogram;
    private HistogramViewModel valueHistogramViewModel;
    private HardnessDepthHistogram depthHistogram;
    private HistogramViewModel depthHistogramViewModel;

    public HardnessFilterViewModel(HardnessLayer layer)
    {
        hardnessLayer = layer;
        // The cast truncates, so a setting of 0.0004 becomes 50. The depth_compensation setter
        // divides by the same factor to write the value back.
        depthCompensation = (int)(hardnessLayer.hardness_settings.depth_compensation * 125000.0);
        contrastValue = hardnessLayer.hardness_settings.contrast;
        brightnessValue = hardnessLayer.hardness_settings.brightness;
        maxValueSlider = hardnessLayer.max_value_filter;
        minValueSlider = hardnessLayer.min_value_filter;

        this.hardnessLayerListener = new WeakEventListener<HardnessUpdatedArgs>(
            new System.EventHandler<HardnessUpdatedArgs>(this.OnHardnessLayerUpdated));

        // Registers with the layer's updated-event manager so that OnHardnessLayerUpdated runs
        // after each layer update.
        LorroZo.WeakEventListeners.HardnessLayerUpdatedEventManager.AddListener(layer, this.hardnessLayerListener);

        if (layer != null)
        {
			this.value_histogram = new HardnessHistogram(layer, 100);
			this.value_histogram_view_model = new HistogramViewModel(this.value_histogram)
			{
				x_axis_label = StringTable.Lookup(303857411),
				y_axis_label = StringTable.Lookup(303857429)
			};

			// A layer with no filter range saved yet offers the histogram's plateau (its automatic
			// range) on the sliders, to be applied with ApplyRange.
			if (layer.hardness_settings.min_value_filter == null && layer.hardness_settings.max_value_filter == null
				&& this.value_histogram.FindPlateauBounds(out double lower, out double upper))
			{
				minValueSlider = lower;
				maxValueSlider = upper;
			}

			this.depth_histogram = new HardnessDepthHistogram(layer, 100);
			this.depth_histogram_view_model = new HistogramViewModel(this.depth_histogram)
			{
				x_axis_label = StringTable.Lookup(303947538),
				y_axis_label = StringTable.Lookup(303857447)
			};
        }
    }
    public bool ShowBrightness 
    {
        get { return showBrightness; }

        // This is a local view flag only; changing it touches neither the layer nor its settings.
        set
        {
            showBrightness = value;
            OnPropertyChanged(StringTable.Lookup(303857460));
        }
    }

    public LorroZo.Models.eBottomType BottomType { get { return hardnessLayer.bottom_type; } }

    public HardnessLayer HardnessLayer { get { return hardnessLayer; } }
    
    public bool apply_filter_values
    {
        get
        {
            return hardnessLayer.apply_filter_values;
        }

        set
        {
            hardnessLayer.apply_filter_values = value;
            // As in the filter, contrast, brightness and depth setters, the layer write is applied
            // by invoking a freshly created updater action immediately.
            new HardnessLayerUpdater(hardnessLayer).CreateUpdateAction().Invoke();
        }
    }
    
    public double max_value_slider
    { 
        get 
        { 
            return maxValueSlider; 
        } 
        
        // A value that is not above the current minimum is ignored without notification, so the
        // staged pair keeps min < max. For example, with min 5, setting max to 5 leaves max
        // unchanged.
        set 
        {
            if (value > min_value_slider)
            {
                maxValueSlider = value;
                OnPropertyChanged(StringTable.Lookup(303857625));
            }
        }
    }
    public double min_value_slider
    {
        get
        {
            return minValueSlider;
        }

        // Mirrors the max rule: only values below the current maximum are accepted.
        set
        {
            if (value < max_value_slider)
            {
                minValueSlider = value;
                OnPropertyChanged(StringTable.Lookup(303857632));
            }
        }
    }

    /// <summary>
    /// Compares the staged sliders with the layer's applied filter values; this is what decides
    /// whether ApplyRange can execute.
    /// </summary>
    private bool HasRangeChanged()
    {
        return ((minValueSlider != min_value_filter) ||
            (maxValueSlider != max_value_filter));
    }

    /// <summary>
    /// Sets min before max. Each property setter runs its own layer update, so applying a range
    /// triggers two updates.
    /// </summary>
    private void ApplyRangeValues()
    {
        this.min_value_filter = minValueSlider;
        this.max_value_filter = maxValueSlider;
    }

    //	apply filter values and update data
    public System.Windows.Input.ICommand ApplyRange 
    { 
        // A new RelayCommand is created on every read, and its availability follows
        // HasRangeChanged.
        get 
        { 
            return new RelayCommand(
                new System.Action<object>(this.ExecuteApplyRange), 
                new System.Predicate<object>(this.CanExecuteApplyRange)); 
        } 
    }

    public double min_value_filter 
    { 
        get 
        {
            return hardnessLayer.min_value_filter; 
        }

        set 
        {
            hardnessLayer.min_value_filter = value;
            new HardnessLayerUpdater(hardnessLayer).CreateUpdateAction().Invoke();
        }
    }
    public double max_value_filter 
    { 
        get 
        { 
            return hardnessLayer.max_value_filter;
        }

        set 
        { 
            hardnessLayer.max_value_filter = value;
            new HardnessLayerUpdater(hardnessLayer).CreateUpdateAction().Invoke();
        }
    }


    /// <summary>
    /// Refreshes both histograms before raising the notifications, so bindings that react to them
    /// read the updated histogram data.
    /// </summary>
    protected void OnHardnessLayerUpdated(object sender, HardnessUpdatedArgs e)
    {
        RefreshHistograms();

        OnPropertyChanged(StringTable.Lookup(303857547));
        OnPropertyChanged(StringTable.Lookup(303857566));
        OnPropertyChanged(StringTable.Lookup(303857581));
        OnPropertyChanged(StringTable.Lookup(303856719));
    }

    public double min_hardness 
    { 
        get 
        {
            return hardnessLayer.min_hardness;
        }
    }
    public double max_hardness 
    { 
        get 
        {
            return hardnessLayer.max_hardness;
        }
    }

    public double filterless_min_hardness
    {
        get { return hardnessLayer.filterless_min_hardness; }
    }
    public double filterless_max_hardness
    {
        get
        {
            return hardnessLayer.filterless_max_hardness;
        }
    }
    public int depth_compensation 
    {
        get
        {
            return depthCompensation;
        }

        set
        {
            depthCompensation = value;
            hardnessLayer.hardness_settings.depth_compensation = depthCompensation / 125000.0;
            OnPropertyChanged(StringTable.Lookup(303942340));

            new HardnessLayerUpdater(hardnessLayer).CreateUpdateAction().Invoke();
        }
    }

    public double contrast 
    {
        get { return contrastValue; }

        set
        {
            contrastValue = value;
            // Reads back through the getter, which returns the contrastValue just assigned.
            hardnessLayer.hardness_settings.contrast = this.contrast;
            OnPropertyChanged(StringTable.Lookup(303942180));

            new HardnessLayerUpdater(hardnessLayer).CreateUpdateAction().Invoke();
        }
    }
    public double brightness 
    {
        get { return brightnessValue; }

        set
        {
            brightnessValue = value;
            hardnessLayer.hardness_settings.brightness = brightnessValue;
            OnPropertyChanged(StringTable.Lookup(303942199));

            new HardnessLayerUpdater(hardnessLayer).CreateUpdateAction().Invoke();
        }
    }

    public HardnessHistogram value_histogram 
    {
        get
        {
            return valueHistogram;
        }

        private set
        {
            valueHistogram = value;
        }
    }

    public HistogramViewModel value_histogram_view_model
    { 
        get
        {
            return valueHistogramViewModel;
        }

        private set
        {
            valueHistogramViewModel = value;
        }
    }

    public HardnessDepthHistogram depth_histogram 
    {
        get
        {
            return depthHistogram;
        }

        private set
        {
            depthHistogram = value;
        }
    }

    public HistogramViewModel depth_histogram_view_model
    {
        get
        {
            return depthHistogramViewModel;
        }

        private set
        {
            depthHistogramViewModel = value;
        }
    }

    /// <summary>
    /// Relies on both histograms existing, which the constructor ensures only when it is given a
    /// non-null layer.
    /// </summary>
    private void RefreshHistograms()
    {
        value_histogram.Refresh();
        depth_histogram.Refresh();
    }

    private void ExecuteApplyRange(object parameter)
    {
        ApplyRangeValues();
    }

    private bool CanExecuteApplyRange(object parameter)
    {
        return HasRangeChanged();
    }
} 

/// <summary>
/// The value filter, contrast, brightness and depth compensation of a hardness layer. A new
/// settings object leaves values as they are: contrast 1, no brightness, compensation or filter.
/// </summary>
public sealed class HardnessSettings : ViewModelBase2
{
    private double? minValueFilter;
    private double? maxValueFilter;
    private bool applyFilterValues;
    private double contrastValue = 1;
    private double brightnessValue;
    private double depthCompensation;

    public double? min_value_filter
    {
        get { return minValueFilter; }
        set { minValueFilter = value; OnPropertyChanged(); }
    }

    public double? max_value_filter
    {
        get { return maxValueFilter; }
        set { maxValueFilter = value; OnPropertyChanged(); }
    }

    public bool apply_filter_values
    {
        get { return applyFilterValues; }
        set { applyFilterValues = value; OnPropertyChanged(); }
    }

    public double contrast
    {
        get { return contrastValue; }
        set { contrastValue = value; OnPropertyChanged(); }
    }

    public double brightness
    {
        get { return brightnessValue; }
        set { brightnessValue = value; OnPropertyChanged(); }
    }

    public double depth_compensation
    {
        get { return depthCompensation; }
        set { depthCompensation = value; OnPropertyChanged(); }
    }
}

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A histogram as shown in a chart: its bands and the labels of both axes.
/// </summary>
public sealed class HistogramViewModel : ViewModelBase2
{
    private readonly RangeStatistics histogram;
    private string xAxisLabel;
    private string yAxisLabel;

    public HistogramViewModel(RangeStatistics histogram)
    {
        this.histogram = histogram;
        histogram.SetCallback(() => OnPropertyChanged(nameof(Counts)));
    }

    /// <summary>
    /// The count of each band, for the chart's bars.
    /// </summary>
    public List<double> Counts => histogram.GetItems().Select(band => band.GetValue()).ToList();

    public string x_axis_label
    {
        get { return xAxisLabel; }
        set { xAxisLabel = value; OnPropertyChanged(); }
    }

    public string y_axis_label
    {
        get { return yAxisLabel; }
        set { yAxisLabel = value; OnPropertyChanged(); }
    }
}

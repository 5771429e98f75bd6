/// <summary>
/// Holds progress values that a view binds to: overall and sub-task percent, task name, state,
/// detail and an indeterminate flag. The setters for IsIndeterminate, OverallPercent, TaskName,
/// ProgressState, SubTaskPercent and ProgressDetail raise PropertyChanged with their own name, even
/// when the value is unchanged. IsMainProgressIndeterminate, ShowSubTasks and
/// MaxPercentForThisProcess only store the value, so bound views see their changes only when
/// something else refreshes. Percent values are stored without any range check.
/// </summary>
public class ProgressReport : ViewModelBase2
{
  #region Fields

  private bool _isIndeterminate;
  private bool _isMainProgressIndeterminate;
  private double _overallPercent;
  private string _taskName;
  private string _progressState;
  private bool _showSubTasks;
  private double _subTaskPercent;
  private string _progressDetail;
  private double _maxPercentForThisProcess;
  #endregion Fields

  #region Constructors

  public ProgressReport()
  {

  }

  #endregion Constructors

  #region Properties

  public bool IsIndeterminate
  {
    get { return _isIndeterminate; }
    set
    {
      _isIndeterminate = value; 
      OnPropertyChanged(nameof(IsIndeterminate));
    }
  }

  public bool IsMainProgressIndeterminate
  {
    get => _isMainProgressIndeterminate;
    set
    {
      _isMainProgressIndeterminate = value;
    }
  }
  
  public double OverallPercent
  {
    get { return _overallPercent; }
    set
    {
      _overallPercent = value;
      OnPropertyChanged(nameof(OverallPercent));
    }
  }

  public string TaskName
  {
    get => _taskName;
    set
    {
      _taskName = value;
      OnPropertyChanged(nameof(TaskName));
    }
  }

  public string ProgressState
  {
    get => _progressState;
    set
    {
      _progressState = value;
      OnPropertyChanged(nameof(ProgressState));
    }
  }

  public bool ShowSubTasks
  {
    get => _showSubTasks;
    set
    {
      _showSubTasks = value;
    }
  }

  public double SubTaskPercent
  {
    get { return _subTaskPercent; }
    set
    {
      _subTaskPercent = value;
      OnPropertyChanged(nameof(SubTaskPercent));
    }
  }
  
  public string ProgressDetail
  {
    get { return _progressDetail; }
    set
    {
      _progressDetail = value;
      OnPropertyChanged(nameof(ProgressDetail));
    }
  }
  
  public double MaxPercentForThisProcess
  {
      get => _maxPercentForThisProcess;
      set => _maxPercentForThisProcess = value;
  }
  #endregion Properties
}

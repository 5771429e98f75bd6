using System.Windows;

/// <summary>
/// A modal progress window shown with a ProgressReport as its DataContext while a worker runs; the
/// worker's completion sets the DialogResult or closes it.
/// </summary>
public partial class ProgressWindow : Window
{
    public ProgressWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shows only the task name, with the bar running while the length of the work is not known.
    /// </summary>
    public ProgressWindow(string taskName) : this()
    {
        DataContext = new ProgressReport { TaskName = taskName, IsIndeterminate = true };
    }
}

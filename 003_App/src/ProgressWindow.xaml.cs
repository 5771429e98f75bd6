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
}

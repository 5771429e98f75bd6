using System.Windows;

/// <summary>
/// Interaction logic for SpotDepthEditDialog.xaml: edits a spot depth's place and depth through a
/// SpotDepthEditViewModel; it closes when the view model sets its DialogResult.
/// </summary>
public sealed partial class SpotDepthEditDialog : Window
{
    public SpotDepthEditDialog()
    {
        InitializeComponent();
        Views.NameInputDialog.CloseOnDialogResult(this);
    }
}

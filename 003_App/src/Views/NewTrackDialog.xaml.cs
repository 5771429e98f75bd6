using System.Windows;

namespace Views
{
	/// <summary>
	/// Interaction logic for NewTrackDialog.xaml: the options of a new live GPS track, on a
	/// TrackImportViewModel; it closes when the view model sets its DialogResult.
	/// </summary>
	public sealed partial class NewTrackDialog : Window
	{
		public NewTrackDialog()
		{
			InitializeComponent();
			NameInputDialog.CloseOnDialogResult(this);
		}
	}
}

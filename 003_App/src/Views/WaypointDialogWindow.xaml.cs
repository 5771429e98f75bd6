using System.ComponentModel;
using System.Windows;

namespace Views
{
	/// <summary>
	/// Interaction logic for WaypointDialogWindow.xaml: the edit dialog of one waypoint, on a
	/// WaypointEditor; it closes when the editor sets its DialogResult.
	/// </summary>
	public sealed partial class WaypointDialogWindow : Window
	{
		public WaypointDialogWindow()
		{
			InitializeComponent();
			DataContextChanged += (s, e) =>
			{
				if (e.OldValue is ViewModelBase old) old.PropertyChanged -= OnEditorPropertyChanged;
				if (e.NewValue is ViewModelBase editor) editor.PropertyChanged += OnEditorPropertyChanged;
			};
		}

		private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ViewModelBase.DialogResult))
			{
				DialogResult = ((ViewModelBase)sender).DialogResult;
			}
		}
	}
}

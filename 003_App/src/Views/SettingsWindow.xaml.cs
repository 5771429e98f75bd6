using System.Windows;

namespace Views
{
	/// <summary>
	/// Interaction logic for SettingsWindow.xaml: the settings dialog over an AppSettingsViewModel;
	/// OK applies the settings, and the window closes with the DialogResult the view model sets.
	/// </summary>
	public sealed partial class SettingsWindow : Window
	{
		public SettingsWindow()
		{
			InitializeComponent();
			NameInputDialog.CloseOnDialogResult(this);
		}
	}
}

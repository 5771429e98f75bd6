using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for StartupWindow.xaml
	/// </summary>
	public sealed partial class StartupWindow : Window
	{
		public StartupWindow()
		{
			// Loads the window's markup; without this call it shows nothing.
			this.InitializeComponent();
		}
	}
}

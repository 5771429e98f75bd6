using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for SecondaryWindow.xaml
	/// </summary>
	public sealed partial class SecondaryWindow : Window
	{
		public SecondaryWindow()
		{
			// Loads the window's markup; skipping it leaves the window blank.
			this.InitializeComponent();
		}
	}
}

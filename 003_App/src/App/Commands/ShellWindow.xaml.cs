using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for ShellWindow.xaml
	/// </summary>
	public sealed partial class ShellWindow : Window
	{
		public ShellWindow()
		{
			// Creates the Detail view; that field stays null until this runs.
			this.InitializeComponent();
		}
	}
}

using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for InfoPanel.xaml
	/// </summary>
	public sealed partial class InfoPanel : UserControl
	{
		public InfoPanel()
		{
			// Loads the panel's markup; skipping it leaves the panel empty.
			this.InitializeComponent();
		}
	}
}

using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for HelpPanel.xaml
	/// </summary>
	public sealed partial class HelpPanel : UserControl
	{
		public HelpPanel()
		{
			// Loads the panel's markup; skipping it leaves the panel empty.
			this.InitializeComponent();
		}
	}
}

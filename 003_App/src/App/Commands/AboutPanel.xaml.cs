using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
	/// <summary>
	/// Interaction logic for AboutPanel.xaml
	/// </summary>
	public sealed partial class AboutPanel : UserControl
	{
		public AboutPanel()
		{
			// Loads the panel's markup; skipping it leaves the panel empty.
			this.InitializeComponent();
		}
	}
}

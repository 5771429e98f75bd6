/*
 * Gives a user control Panel's Background dependency property as its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Views
{
	/// <summary>
	/// Interaction logic for PanelBackgroundControl.xaml
	/// </summary>
	public sealed partial class PanelBackgroundControl : UserControl
	{
		public PanelBackgroundControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// AddOwner shares Panel's property identifier; new hides the inherited
		/// Control.BackgroundProperty field.
		/// </summary>
		public static readonly new DependencyProperty BackgroundProperty = System.Windows.Controls.Panel.BackgroundProperty.AddOwner(typeof(PanelBackgroundControl));

		
	}
}

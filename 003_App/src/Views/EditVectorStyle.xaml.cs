using System.Windows;

namespace Views
{
	/// <summary>
	/// Interaction logic for EditVectorStyle.xaml: the line width and colours of the selected
	/// components of a vector layer. Each change is applied and saved as it is made, so the window
	/// only closes.
	/// </summary>
	public sealed partial class EditVectorStyle : Window
	{
		public EditVectorStyle()
		{
			InitializeComponent();
		}
	}
}

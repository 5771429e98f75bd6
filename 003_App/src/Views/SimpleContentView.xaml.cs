using System.Windows.Controls;

namespace Views
{
	/// <summary>
	/// Interaction logic for SimpleContentView.xaml
	/// </summary>
	public sealed partial class SimpleContentView : UserControl
	{
		/// <summary>
		/// No code-behind beyond loading the XAML.
		/// </summary>
		public SimpleContentView()
		{
			InitializeComponent();
		}
	}
}

using System.ComponentModel;
using System.Windows;

namespace Views
{
	/// <summary>
	/// Interaction logic for NameInputDialog.xaml: the dialog that asks for one name, on a
	/// LabeledItem (Title, Header, Name); it closes when the item sets its DialogResult.
	/// </summary>
	public sealed partial class NameInputDialog : Window
	{
		public NameInputDialog()
		{
			InitializeComponent();
			DataContextChanged += (s, e) =>
			{
				if (e.OldValue is ViewModelBase old) old.PropertyChanged -= OnItemPropertyChanged;
				if (e.NewValue is ViewModelBase item) item.PropertyChanged += OnItemPropertyChanged;
			};
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ViewModelBase.DialogResult))
			{
				DialogResult = ((ViewModelBase)sender).DialogResult;
			}
		}
	}
}

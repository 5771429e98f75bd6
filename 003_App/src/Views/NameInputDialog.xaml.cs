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
			CloseOnDialogResult(this);
		}

		/// <summary>
		/// Closes the window with the DialogResult its ViewModelBase data context sets.
		/// </summary>
		internal static void CloseOnDialogResult(Window window)
		{
			PropertyChangedEventHandler onChanged = (s, e) =>
			{
				if (e.PropertyName == nameof(ViewModelBase.DialogResult))
					window.DialogResult = ((ViewModelBase)s).DialogResult;
			};
			window.DataContextChanged += (s, e) =>
			{
				if (e.OldValue is ViewModelBase old) old.PropertyChanged -= onChanged;
				if (e.NewValue is ViewModelBase item) item.PropertyChanged += onChanged;
			};
		}
	}
}

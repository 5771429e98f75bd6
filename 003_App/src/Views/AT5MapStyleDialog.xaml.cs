using System;
using System.Windows;
using LorroZo.FileHandling.IMC.Protobuf;

namespace Views
{
	/// <summary>
	/// Interaction logic for AT5MapStyleDialog.xaml: the preset map styles of the layers' export, on
	/// an AtlasExportViewModel (style, atlas version); it closes when the export sets its
	/// DialogResult.
	/// </summary>
	public sealed partial class AT5MapStyleDialog : Window
	{
		public AT5MapStyleDialog()
		{
			InitializeComponent();
			VersionBox.ItemsSource = Enum.GetValues(typeof(atlasOptions.eAtlasVersion));
			NameInputDialog.CloseOnDialogResult(this);
		}
	}
}

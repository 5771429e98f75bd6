using System;
using System.Linq;
using System.Windows;
using LorroZo;
using LorroZo.Models.ProjectLayers;

namespace Views
{
	/// <summary>
	/// Interaction logic for NewLayerDialog.xaml: name, type, colour scheme and depth units of a new
	/// map layer, on a LayerSettings; only the types it does not exclude are offered, and it closes
	/// when the settings set their DialogResult.
	/// </summary>
	public sealed partial class NewLayerDialog : Window
	{
		public NewLayerDialog()
		{
			InitializeComponent();
			SchemeBox.ItemsSource = Enum.GetValues(typeof(MapLayer.eVectorColourScheme));
			UnitsBox.ItemsSource = Enum.GetValues(typeof(eDepthUnitsSetting));
			DataContextChanged += (s, e) =>
			{
				if (e.NewValue is LayerSettings settings)
					TypeBox.ItemsSource = Enum.GetValues(typeof(MapLayer.eProjectMapLayerType)).Cast<MapLayer.eProjectMapLayerType>().Where(t => !settings.ExcludeTypes.Contains(t)).ToList();
			};
			NameInputDialog.CloseOnDialogResult(this);
		}
	}
}

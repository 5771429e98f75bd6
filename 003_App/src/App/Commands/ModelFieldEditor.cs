using System.Windows;
using LorroZo.Models;
using LorroZo.Models.ProjectLayers;
using LorroZo.ViewModels;
using Views;

namespace App.Commands
{
    public static class ModelFieldEditor
    {
        /// <summary>
        /// Lets the user pick the palette the track's points are drawn with; a track has no other
        /// colour. The choice is applied on OK only. No caller gives a selection yet.
        /// </summary>
        public static void ShowColourPicker(GPSDepthTrack model, object selection)
        {
            var track_vm = (GPSDepthTrackViewModel)MainViewModel.FindViewModel(model, true);
            var selector = new PaletteSelector(MapLayer.eVectorColourScheme.Both, track_vm.track_point_display_vm.TrackPointPalette, false);
            var w = new PaletteSelectorWindow() { DataContext = selector, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow };
            if (w.ShowDialog() == true)
                track_vm.track_point_display_vm.TrackPointPalette = selector.SelectedPalette;
        }
    }
}

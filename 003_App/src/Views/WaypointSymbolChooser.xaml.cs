/*
 * Fills the panel with one fixed-size button for each waypoint symbol, each button showing that
 * symbol's standard icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorroZo.Models;

namespace Views
{
    /// <summary>
    /// Interaction logic for WaypointSymbolPicker.xaml
    /// </summary>
    public partial class WaypointSymbolPicker : UserControl
    {
        private const double ButtonSize = 34;
        private const double ImageSize = 30;

        private int _colourID;
        public WaypointSymbolPicker()
        {
            InitializeComponent();

            foreach (WaypointSymbol.eWaypointSymbolId _sym in System.Enum.GetValues(typeof(WaypointSymbol.eWaypointSymbolId)))
            {
                // ColourID is read while the constructor runs, before any caller can set it, so
                // the icons use colour 0, and setting ColourID later does not rebuild them.
                var _bitmap = WaypointIconCache.FindSymbolImage(ColourID, _sym);
                symbolPanel.Children.Add(new Button
                {
                    Width = ButtonSize,
                    Height = ButtonSize,
                    Content = new Image { Source = _bitmap.GetStandardIcon(), Height = ImageSize, Width = ImageSize },
                });
            }
        }
        public int ColourID
        {
            get { return _colourID; }
            set { _colourID = value; }
        }
    }
}

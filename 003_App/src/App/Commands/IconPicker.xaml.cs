/*
 * Fills a panel with one 34-pixel button per waypoint symbol, each showing a 30-pixel image looked
 * up by colour and symbol.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Commands
{
    /// <summary>
    /// Interaction logic for IconPicker.xaml
    /// </summary>
    public sealed partial class WaypointSymbolPicker : UserControl
    {
        private int colourID;

        public int ColourID
        {
            get => colourID;
            set => colourID = value;
        }

        public WaypointSymbolPicker()
        {
            InitializeComponent();
            // This runs inside the constructor, before any initializer can set ColourID, so every
            // lookup uses colour 0, and a later change to ColourID does not rebuild the buttons.
            foreach (Waypoint.eWaypointSymbolId i in Enum.GetValues(typeof(Waypoint.eWaypointSymbolId)))
            {
                SymbolIcon icon = PaletteColors.GetSymbol(ColourID, i);
                SymbolPanel.Children.Add(new Button { Width = 34, Height = 34, Content = new Image { Source = icon.GetImage(), Height = 30, Width = 30 } });
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Media;
using LorroZo.ViewModels;

namespace LorroZo
{
    /// <summary>
    /// Stores an RGB palette as its colours so it can be saved in XML.
    /// </summary>
    [Serializable]
    public class UserPalette : IUserPalette
    {
        public UserPalette() { }

        /// <summary>
        /// Copies the stop colours in palette order, with the identity and depth settings.
        /// </summary>
        public UserPalette(RGBDepthPalette palette)
        {
            this.Palette = new List<Color>();
            foreach (IColouredItem i in palette.Palette)
            {
                this.Palette.Add(i.Color);
            }
            unique_identifier = palette.UniqueIdentifier;
            FriendlyName = palette.FriendlyName;
            Units = palette.Units;
            FixedDepth = palette.IsFixedDepth;
            MinDepth = palette.FixedMinDepth;
            MaxDepth = palette.FixedMaxDepth;
            // Stays null when the out-of-range colour is missing.
            MinDepthColour = palette.OutOfRangeMinColour?.Color;
            MaxDepthColour = palette.OutOfRangeMaxColour?.Color;
        }

        public Color? MinDepthColour { get; set; }
        public Color? MaxDepthColour { get; set; }

        public List<Color> Palette { get; set; }
    }
}

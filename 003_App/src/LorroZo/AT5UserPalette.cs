/*
 * Holds a user colour palette as a list of Lowrance colour Ids plus its identity, units and
 * fixed-depth settings, in a form the XML serializer can write. One constructor copies everything
 * from a LowranceColourPalette, and another copies just the colours from a sequence of coloured
 * items. Clone gives an independent copy, and AT5UserPaletteCollection wraps a list of these for
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo
{
    [Serializable]
    public class AT5UserPalette : IUserPalette, ICloneable
    {
        public AT5UserPalette() { }
        /// <summary>
        /// Stores only each colour's Id, not the colour item itself. The out-of-range colours
        /// become null when they are not LowranceColorItem instances or carry no colour.
        /// </summary>
        public AT5UserPalette(LowranceColourPalette palette)
        {
            this.Palette = new List<int>();
            foreach (LowranceColorItem i in palette.Palette)
            {
                this.Palette.Add(i.LowranceColor.Id);
            }
            unique_identifier = palette.UniqueIdentifier;
            FriendlyName = palette.FriendlyName;
            Units = palette.Units;
            FixedDepth = palette.IsFixedDepth;
            MinDepth = palette.FixedMinDepth;
            MaxDepth = palette.FixedMaxDepth;
            MinDepthColour = (palette.OutOfRangeMinColour as LowranceColorItem)?.LowranceColor?.Id;
            MaxDepthColour = (palette.OutOfRangeMaxColour as LowranceColorItem)?.LowranceColor?.Id;
        }
        /// <summary>
        /// The foreach casts every element to LowranceColorItem, so any other IColouredItem throws
        /// InvalidCastException. Only Palette is filled; identity and depth fields keep their
        /// defaults.
        /// </summary>
        public AT5UserPalette(IEnumerable<IColouredItem> palette)
        {
            this.Palette = new List<int>();
            foreach (LowranceColorItem i in palette)
            {
                this.Palette.Add(i.LowranceColor.Id);
            }
        }
        
        /// <summary>
        /// Lowrance Color Id
        /// </summary>
        public int? MinDepthColour { get; set; }
        public int? MaxDepthColour { get; set; }
        
        /// <summary>
        /// Null after the parameterless constructor until it is set.
        /// </summary>
        public List<int> Palette { get; set; }
        
        /// <summary>
        /// Copies the Id list, so editing the clone's Palette leaves the original untouched.
        /// Palette must be set, since new List&lt;int&gt;(null) throws ArgumentNullException.
        /// </summary>
        public object Clone()
        {
            return new AT5UserPalette
            {
                Palette = new List<int>(Palette),
                unique_identifier = unique_identifier,
                FriendlyName = FriendlyName,
                Units = Units,
                FixedDepth = FixedDepth,
                MinDepth = MinDepth,
                MaxDepth = MaxDepth,
                MinDepthColour = MinDepthColour,
                MaxDepthColour = MaxDepthColour
            };
        }
    }
    /// <summary>
    /// Serializable wrapper whose list property is created on first read, so its getter never
    /// returns null. Assigning null just makes the next read create a fresh empty list.
    /// </summary>
    public class AT5UserPaletteCollection
    {
        private List<AT5UserPalette> _palettes;

        public AT5UserPaletteCollection()
        {
        }

        [XmlArrayItem(typeof(AT5UserPalette))]
        public List<AT5UserPalette> UserPalettes
        {
            get
            {
                return _palettes ?? (_palettes = new List<AT5UserPalette>());
            }
            set { _palettes = value; }
        }
    }
}

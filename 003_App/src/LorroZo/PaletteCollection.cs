/*
 * Wraps a list of IUserPalette for XML serialization; the getter creates an empty list whenever
 * the field is null, so UserPalettes never returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo
{
    [Serializable]
    public class PaletteCollection
    {
        private List<IUserPalette> _palettes;

        public PaletteCollection() { }

        [XmlArrayItem(typeof(IUserPalette))]
        public List<IUserPalette> UserPalettes
        {
            get { return _palettes ?? (_palettes = new List<IUserPalette>()); }
            set { _palettes = value; }
        }
    }
}

/*
 * Abstract base for user palettes, with a display name, an identifier, depth units and a depth
 * range. The XmlInclude attributes name UserPalette and AT5UserPalette, so XmlSerializer can write
 * and read either subtype through this base type.
 */
using ProtoBuf;
using LorroZo.FileHandling;
using LorroZo.Models;
using System;
using System.Windows;
using System.Xml.Serialization;

namespace LorroZo
{
    [Serializable]
    [XmlInclude(typeof(UserPalette))]
    [XmlInclude(typeof(AT5UserPalette))]
    public abstract class IUserPalette
    {
        public eDepthUnitsSetting Units { get; set; } = eDepthUnitsSetting.None;

        protected IUserPalette()
        {
        }

        public string unique_identifier { get; set; }

        public string FriendlyName { get; set; }
        public bool FixedDepth { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }
    }
}

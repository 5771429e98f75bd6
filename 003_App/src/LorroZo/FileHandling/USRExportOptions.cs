/*
 * Keeps the USR export settings, which are the format version and two waypoint flags. It defaults
 * to version 3 and copies itself through Clone.
 */
using System;

namespace LorroZo.FileHandling
{
    [Serializable]
    public class USRExportOptions : ICloneable
    {
        public eUSRVersion USRVersion { get; set; } = eUSRVersion.USRv3;


        public USRExportOptions()
        {
        }

        public bool NamelessWaypointsAsIcons { get; set; }

        public bool UseOriginalWaypointSymbols { get; set; }

        #region Clone

        /// <summary>
        /// Copies all three properties. A property added later must be listed here, or clones lose
        /// it.
        /// </summary>
        public USRExportOptions Clone()
        {
            return new USRExportOptions
            {
                NamelessWaypointsAsIcons = this.NamelessWaypointsAsIcons,
                UseOriginalWaypointSymbols = this.UseOriginalWaypointSymbols,
                USRVersion = this.USRVersion
            };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion Clone

        /// <summary>
        /// Each member's integer equals its version number; for example, (int)USRv5 is 5.
        /// </summary>
        public enum eUSRVersion
        {
            USRv3 = 3,
            USRv4 = 4,
            USRv5 = 5,
        }
    }
}

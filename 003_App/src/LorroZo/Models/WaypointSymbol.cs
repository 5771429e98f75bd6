using System;

namespace LorroZo.Models
{
    /// <summary>
    /// The symbol a waypoint is drawn with, and the symbol it carried in the file it came from (its
    /// number or name in that maker's numbering), so that an export to the same kind of file can
    /// give it back.
    /// </summary>
    public class WaypointSymbol
    {
        /// <summary>
        /// In the order the symbol pickers list them. Stored in the workspace by name.
        /// </summary>
        public enum eWaypointSymbolId
        {
            PushPin, RoundPin, Flag, Anchor, Bait, Camera, Exclamation, Fish, Star, X, FishHook, Home, Duck,
            Airport, Camp, Danger, Fuel, Rocks, Weed, Wreck, Phone, Restaurant, Pier, Ramp, Diamond, Tree,
            Recording, Picnic, Info, Water, Mooring, Plus
        }

        public eWaypointSymbolId LorrozoSymbol { get; set; }

        public string OriginalName { get; set; } = string.Empty;

        public int OriginalNumber { get; set; }

        public eGPSOriginType OriginalType { get; set; }

        /// <summary>
        /// A number in the App's own numbering gives that symbol; any other number, or a number from
        /// another maker's numbering, gives the push pin.
        /// </summary>
        public static eWaypointSymbolId NumberToLorroZoSymbol(eGPSOriginType originType, int number)
        {
            if (originType == eGPSOriginType.LorroZo && Enum.IsDefined(typeof(eWaypointSymbolId), number))
            {
                return (eWaypointSymbolId)number;
            }
            return eWaypointSymbolId.PushPin;
        }

        /// <summary>
        /// A symbol name that matches one of the App's symbols, in any case, gives that symbol; any
        /// other name gives the push pin.
        /// </summary>
        public static eWaypointSymbolId StringToLorroZoSymbol(eGPSOriginType originType, string name)
        {
            eWaypointSymbolId symbol;
            if (Enum.TryParse(name, true, out symbol) && Enum.IsDefined(typeof(eWaypointSymbolId), symbol))
            {
                return symbol;
            }
            return eWaypointSymbolId.PushPin;
        }

        /// <summary>
        /// The symbol's number in the given maker's numbering: the number it came with when it was
        /// read from that maker's file, its own number for the App's numbering, else -1 (no match).
        /// </summary>
        public int LorroZoToOriginTypeNumber(eGPSOriginType originType, bool alternate)
        {
            if (originType == eGPSOriginType.LorroZo)
            {
                return (int)LorrozoSymbol;
            }
            return OriginalType == originType ? OriginalNumber : -1;
        }

        /// <summary>
        /// The maker whose XML namespace this is (by its web address), else GPX.
        /// </summary>
        public static eGPSOriginType guess_origin(string namespaceName)
        {
            foreach (eGPSOriginType origin in new[] { eGPSOriginType.Garmin, eGPSOriginType.Lowrance, eGPSOriginType.Humminbird })
            {
                if (namespaceName.IndexOf(origin.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return origin;
                }
            }
            return eGPSOriginType.GPX;
        }
    }
}

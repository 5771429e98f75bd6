/*
 * Identifies sonar data channels by vendor and kind, and maps them onto the shared channel
 * categories used for display. eSonarType holds several vendors' channels in one enum: the
 * Lowrance and Humminbird members are numbered implicitly from 0 to 14, while later vendors carry
 * fixed values with gaps between groups. Extension methods report the enum's numeric range, fold
 * Lowrance single-side sidescan into LowranceSIBoth, and translate any member into an
 * eSonarChannel. sonarTypeValue bundles one member with a display name and a slant range
 * correction flag.
 */
using System;
using System.Linq;

namespace LorroZo.Core
{
	using Core.Geo.Display;
	using Core.Geo.Geometry;
	using Core.Utils;

	public enum eSonarType
	{
	    LowrancePrimary,

	    LowranceSecondary,

	    LowranceDownscan,

	    LowranceUnknownType,

	    LowranceUnknownType2,

	    LowranceSIBoth,

	    LowranceSLG,

	    HumminbirdPrimary,

	    HumminbirdSecondary,

	    HumminbirdSIPort,

	    HumminbirdSIStarboard,

	    HumminbirdSIBoth,

	    HumminbirdDownscan,

	    LowranceSIStarboard,

	    LowranceSIPort,

	    /// <summary>
	    /// The implicit run ends at LowranceSIPort = 14; the values 15 to 18 name no member, nor do
	    /// 32 to 40 and 45 to 49 further down.
	    /// </summary>
	    GarminPrimary = 19,

	    GarminSecondary = 20,

	    GarminSIPort = 21,

	    GarminSIStarboard = 22,

	    GarminSIBoth = 23,

	    GarminDownscan = 24,


	    IndexedDBPort = 25,

	    IndexedDBStarboard = 26,

	    IndexedDB2D = 27,

	    XTFPrimary = 28, 
        
		XTFSIPort = 29, 

		XTFSIStarboard = 30, 

		XTFSIBoth = 31,

		Toslon1 = 41,

		Toslon2 = 42,

		Toslon3 = 43,

		Toslon4 = 44,

		EchoLogger1 = 50,

		BlueView2 = 51,
	};

	public static class eSonarTypeExtension
    {
        /// <summary>
        /// Reads every declared value of the enum type, so the receiver's own value is ignored;
        /// with these members it returns 0.
        /// </summary>
        public static int Min(this eSonarType self)
        {
            return Enum.GetValues(self.GetType()).Cast<int>().Min();
        }

        /// <summary>
        /// Returns 51, from BlueView2; because of the gaps, not every integer between Min and Max
        /// is a member.
        /// </summary>
        public static int Max(this eSonarType self)
        {
            return Enum.GetValues(self.GetType()).Cast<int>().Max();
        }

        /// <summary>
        /// Only Lowrance port and starboard collapse to LowranceSIBoth; other vendors' single-side
        /// members, and everything else, come back unchanged.
        /// </summary>
        public static eSonarType file_channel_for_channel(this eSonarType self)
		{
			switch (self)
			{
				case eSonarType.LowranceSIPort:
				case eSonarType.LowranceSIStarboard:
					return eSonarType.LowranceSIBoth;
			}

			return self;
		}

		public static eSonarChannel display_channel_for_channel(this eSonarType self)
		{
			// Stays Primary for members that no case lists, such as IndexedDBPort, IndexedDB2D,
			// XTFSIBoth and BlueView2, and for integers matching no member.
			var result = eSonarChannel.Primary;

			switch (self)
			{
				case eSonarType.LowrancePrimary:
				case eSonarType.LowranceUnknownType:
				case eSonarType.LowranceUnknownType2:
				case eSonarType.LowranceSLG:
				case eSonarType.HumminbirdPrimary:
				case eSonarType.GarminPrimary:
				case eSonarType.XTFPrimary:
				case eSonarType.Toslon1:
				case eSonarType.EchoLogger1:
					result = eSonarChannel.Primary; break;

				case eSonarType.LowranceSecondary:
				case eSonarType.HumminbirdSecondary:
				case eSonarType.GarminSecondary:
				case eSonarType.Toslon2:
					result = eSonarChannel.Secondary; break;

				case eSonarType.LowranceDownscan:
				case eSonarType.HumminbirdDownscan:
				case eSonarType.GarminDownscan:
					result = eSonarChannel.Downscan; break;

				case eSonarType.LowranceSIBoth:
				case eSonarType.HumminbirdSIBoth:
				case eSonarType.GarminSIBoth:
					result = eSonarChannel.SidescanBoth; break;

				case eSonarType.HumminbirdSIPort:
				case eSonarType.LowranceSIPort:
				case eSonarType.GarminSIPort:
				case eSonarType.XTFSIPort:
				case eSonarType.Toslon3:
					result = eSonarChannel.SidescanPort; break;

				case eSonarType.HumminbirdSIStarboard:
				case eSonarType.LowranceSIStarboard:
				case eSonarType.GarminSIStarboard:
				case eSonarType.XTFSIStarboard:
				case eSonarType.Toslon4:
					result = eSonarChannel.SidescanStarboard; break;

			}
			return result;
		}
    }

    /// <summary>
    /// Mutable holder pairing one eSonarType with its display name and whether slant range
    /// correction applies; the constructor only copies its arguments.
    /// </summary>
    public class sonarTypeValue
	{
		public string displayName;
		public eSonarType self;
	    public bool supportsSlantRangeCorrection;

		public sonarTypeValue(eSonarType self, string displayName, bool supportsSlantRangeCorrection)
		{
			this.self = self;
			this.displayName = displayName;
		    this.supportsSlantRangeCorrection = supportsSlantRangeCorrection;
		}
	}
}

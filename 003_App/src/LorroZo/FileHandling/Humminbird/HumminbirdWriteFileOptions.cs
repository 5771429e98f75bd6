/*
 * Holds flags for a write operation: four are private fields behind Get/Set method pairs and one,
 * CompactTracks, is an auto-property. No initializer sets any of them, so all start false. This
 * differs from HBExportOptions, whose TideAdjustDepths starts true, so a fresh instance here does
 * not carry that default until SetTideAdjustDepths is called.
 */
using System;

namespace LorroZo.FileHandling.Humminbird
{
    [Serializable]
    public sealed class HumminbirdWriteFileOptions : TideOptions
    {
        private bool segmentedTracks;
        private bool unicodeNames;
        private bool originalWaypointSymbols;
        private bool tideAdjustDepths;

        public HumminbirdWriteFileOptions()
        {
        }

        public bool GetSegmentedTracks()
        {
            return this.segmentedTracks;
        }

        public void SetSegmentedTracks(bool value)
        {
            this.segmentedTracks = value;
        }

        public bool GetUnicodeNames()
        {
            return this.unicodeNames;
        }

        public void SetUnicodeNames(bool value)
        {
            this.unicodeNames = value;
        }

        public bool GetOriginalWaypointSymbols()
        {
            return this.originalWaypointSymbols;
        }

        public void SetOriginalWaypointSymbols(bool value)
        {
            this.originalWaypointSymbols = value;
        }

        public bool GetTideAdjustDepths()
        {
            return this.tideAdjustDepths;
        }

        public void SetTideAdjustDepths(bool value)
        {
            this.tideAdjustDepths = value;
        }

        public bool CompactTracks { get; set; }
    }
}

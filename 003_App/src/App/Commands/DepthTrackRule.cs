using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

namespace App.Commands
{
    public sealed class DepthTrackRule : RuleBase
    {
        private readonly string pxr;
        private readonly List<GPSDepthTrack> pxs;

        public DepthTrackRule(string a, IEnumerable<GPSDepthTrack> d)
        {
            // A null sequence leaves the list null; otherwise the tracks are copied once here, so
            // later changes to the source are not seen.
            pxs = d?.ToList();
            pxr = a;
        }

        public override string FormatDescription => StringTable.bjq(-543158385);

        /// <summary>
        /// The rule holds only when hgm succeeds; only then are the stored tracks checked against
        /// its result.
        /// </summary>
        public override bool __n1e785554baed2bb9e047daa5() =>
            hgm(StringTable.bjq(-543157432), StringTable.bjq(-543157454), out var a, pxr + StringTable.bjq(-543074964)) && RuleEvaluator.ego(pxs, a);
    }
}

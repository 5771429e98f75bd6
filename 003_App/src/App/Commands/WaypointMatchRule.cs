/*
 * Tests a named segment with its waypoints: first a pattern check built from the segment name,
 * then a search of the waypoints for the text that check produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;

namespace App.Commands
{
    public sealed class WaypointMatchRule : RuleBase
    {
        private readonly string transectName;

        private readonly List<Waypoint> transectPoints;

        public WaypointMatchRule(string segmentName, IEnumerable<Waypoint> transectWaypoints)
        {
            // ToList takes a snapshot, so later changes to the passed sequence do not affect
            // matching; a null sequence stays null.
            transectPoints = ((transectWaypoints != null) ? transectWaypoints.ToList<Waypoint>() : null);
            transectName = segmentName;
        }

        public override string FormatDescription
        {
            get
            {
                return StringTable.Get(-543158385);
            }
        }

        public override bool IsMatch()
        {
            string text;
            // Because of the short-circuit, ContainsAny runs only when MatchPattern succeeds, and
            // text is read only in that case.
            return RuleBase.MatchPattern(StringTable.Get(-543157432), StringTable.Get(-543157454), out text, transectName + StringTable.Get(-543074964)) && RuleEvaluator.ContainsAny(transectPoints, text);
        }
    }
}

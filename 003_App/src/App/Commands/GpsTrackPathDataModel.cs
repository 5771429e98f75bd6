/*
 * Keeps a name and a list copy of the track-path view models. Export asks for a .shp filename, and
 * only when GetFilename returns true does it pass the list and name to
 * RuleEvaluator.ExportToShapeFiles. A null frames argument stays null.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Commands
{
    public sealed class GpsTrackPathDataModel : RuleBase
    {
        private readonly string m_name;
        private readonly List<ContextViewModel> m_trackPaths;

        public GpsTrackPathDataModel(string name, IEnumerable<ContextViewModel> frames)
        {
            m_trackPaths = frames != null ? frames.ToList() : null;
            m_name = name;
        }

        public override string FormatDescription => "GPS Track Paths";

        public override bool Export()
        {
            return GetFilename("ESRI Shape Files|*.shp", string.Empty, out var filename, m_name + string.Empty) &&
                   RuleEvaluator.ExportToShapeFiles(m_trackPaths, m_name, filename);
        }
    }
}

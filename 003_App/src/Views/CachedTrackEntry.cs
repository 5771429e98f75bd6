using System.Collections.Generic;

namespace LorroZo.ViewModels.Mosaic
{
    /// <summary>
    /// The legs loaded for one track and channel, kept with the plan they were built from.
    /// </summary>
    public sealed class CachedTrackEntry
    {
        private readonly List<TrackLeg> _profiles;
        private readonly TrackPlan _plan;

        public CachedTrackEntry(List<TrackLeg> profiles, TrackPlan plan)
        {
            _profiles = profiles;
            _plan = plan;
        }

        public List<TrackLeg> GetProfiles()
        {
            return _profiles;
        }

        public TrackPlan GetPlan()
        {
            return _plan;
        }
    }
}

/*
 * Keeps a named set of waypoints together with a summary of them: a bounding box and the earliest
 * and latest waypoint times. The add, delete and update methods change the Waypoints list where
 * needed and then call UpdateMinMaxValues, which rescans the whole list. The summary therefore
 * stays current only when changes go through these methods. Added waypoints are pointed back at
 * this collection through their WaypointCollection property.
 */
using LorroZo.Core.Geo.Geometry;
using System;
using System.Collections.Generic;

namespace LorroZo.Models
{
    public class WaypointCollection : NamedRecord
    {
        public WaypointCollection(long id = 0)
        {
            Id = id;
        }

        private string orignal_filename;
        public string OriginalFilename
        {
            get { return orignal_filename; }
            set { orignal_filename = value; OnPropertyChanged(); }
        }

        private TimeZoneInfo timezone;
        public TimeZoneInfo TimeZone
        {
            get { return timezone; }
            set { timezone = value; OnPropertyChanged(); }
        }

        private int colour_id;
        public int ColourID
        {
            get { return colour_id; }
            set { colour_id = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A null sequence is ignored. The summary is recomputed once after the loop rather than
        /// per waypoint, so a bulk add costs one scan of the list.
        /// </summary>
        public void AddWaypoints(IEnumerable<Waypoint> waypoints)
        {
            if(waypoints != null)
            {
                foreach (var waypoint in waypoints)
                {
                    waypoint.WaypointCollection = this;
                    Waypoints.Add(waypoint);
                }
                UpdateMinMaxValues();
            }
        }

        public void AddWaypoint(Waypoint waypoint)
        {
            Waypoints.Add(waypoint);
            waypoint.WaypointCollection = this;
            UpdateMinMaxValues();
        }

        public void DeleteWaypoint(Waypoint waypoint)
        {
            Waypoints.Remove(waypoint);
            UpdateMinMaxValues();
        }

        /// <summary>
        /// Rebuilds the summary from every waypoint in the list, which picks up edits made to a
        /// waypoint already in it.
        /// </summary>
        public void UpdateWaypoint(Waypoint waypoint)
        {
            UpdateMinMaxValues();
        }

        public void UpdateMinMaxValues()
        {
            // With no waypoints, Extent becomes null, but StartTime and EndTime keep whatever
            // values they had before.
            if (Waypoints.Count == 0)
            {
                Extent = null;
                return;
            }

            // Minimums start at the largest possible value and maximums at the smallest, so the
            // first waypoint sets all of them. For waypoints at (longitude 10, latitude 50) and
            // (12, 48) the extent becomes (10, 48, 12, 50), in the order min longitude, min
            // latitude, max longitude, max latitude.
            double min_longitude = double.MaxValue;
            double min_latitude = double.MaxValue;
            double max_longitude = double.MinValue;
            double max_latitude = double.MinValue;
            DateTimeOffset start_time = DateTimeOffset.MaxValue;
            DateTimeOffset end_time = DateTimeOffset.MinValue;

            foreach (var waypoint in Waypoints)
            {
                min_longitude = Math.Min(min_longitude, waypoint.Longitude);
                min_latitude = Math.Min(min_latitude, waypoint.Latitude);
                if (waypoint.Time < start_time)
                {
                    start_time = waypoint.Time;
                }
                max_longitude = Math.Max(max_longitude, waypoint.Longitude);
                max_latitude = Math.Max(max_latitude, waypoint.Latitude);
                if (waypoint.Time > end_time)
                {
                    end_time = waypoint.Time;
                }
            }
           
            Extent = new GeographicExtent(min_longitude, min_latitude, max_longitude, max_latitude);
            StartTime = start_time;
            EndTime = end_time;
        }

        private DateTimeOffset start_time;
        public DateTimeOffset StartTime
        {
            get { return start_time; }
            set { start_time = value; OnPropertyChanged(); }
        }

        private DateTimeOffset end_time;
        public DateTimeOffset EndTime
        {
            get { return end_time; }
            set { end_time = value; OnPropertyChanged(); }
        }

        private GeographicExtent extent;
        public GeographicExtent Extent
        {
            get { return extent; }
            set { extent = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Created on first read, so the getter never returns null, even after the property has
        /// been set to null. Assigning a new collection does not recompute Extent or the times.
        /// </summary>
        private NotifyingCollection<Waypoint> waypoints = null;
        public NotifyingCollection<Waypoint> Waypoints
        {
            get
            {
                if (waypoints == null)
                {
                    waypoints = new NotifyingCollection<Waypoint>();
                }
                return waypoints;
            }
            set { waypoints = value; OnPropertyChanged();}
        }
    }
}

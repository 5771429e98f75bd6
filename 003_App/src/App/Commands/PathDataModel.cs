/*
 * A PathBase path that also carries a display style and a path type. It can be built from given
 * points or from the samples of a GPS depth track. AssignPath and ReplacePoints clear pn_path
 * before calling UpdatePath, so derived data is rebuilt for the new points. Clone deep-copies the
 * points.
 */
using System;
using System.Collections.Generic;
using LorroZo.Models;

namespace App.Commands
{
    public sealed class PathDataModel : PathBase, ICloneable
    {
        private PathStyle style;
        /// <summary>
        /// New paths are Major unless set otherwise.
        /// </summary>
        private ePathType pathType = ePathType.Major;

        /// <summary>
        /// Points are numbered from 0 in track order.
        /// </summary>
        public PathDataModel(GPSDepthTrack track, double depth = 0, long time = 0)
            : base((IEnumerable<PathPoint>)null, depth, time)
        {
            List<PathPoint> points = new List<PathPoint>();
            int num = 0;
            // Each sample keeps only its latitude and longitude plus a running index, so the third
            // sample becomes point 2.
            foreach (DepthSample trackPoint in track.Track_points)
                points.Add(new PathPoint(trackPoint.Latitude, trackPoint.Longitude, num++));
            m_path = new List<PathPoint>(points);
            UpdatePath();
        }

        public PathDataModel(IEnumerable<PathPoint> points = null, double depth = 0, long time = 0)
            : base(points, depth, time)
        {
        }


        public PathStyle AT5Style
        {
            get => style;
            set => style = value;
        }


        public ePathType PathType
        {
            get => pathType;
            set => pathType = value;
        }


        public void AssignPath(List<PathPoint> path)
        {
            // The caller's list is stored itself, not copied, so later edits to that list change
            // this path.
            m_path = path;
            pn_path = null;
            UpdatePath();
        }

        public override void ReplacePoints(IEnumerable<PathPoint> points)
        {
            base.ReplacePoints(points);
            pn_path = null;
            UpdatePath();
        }

        public object Clone()
        {
            List<PathPoint> points = new List<PathPoint>();
            foreach (PathPoint point in Path)
                points.Add(point.Clone() as PathPoint);
            // The copy keeps Depth_cm and PathType. AT5Style is not copied, and time takes the
            // constructor default of 0.
            return new PathDataModel(points, Depth_cm)
            {
                PathType = PathType
            };
        }

        public enum ePathType
        {
            Major,
            Minor,
            Shoreline,
            Island,
            Track,
            Hardness,
            Isobath,
            Empty,
            CustomPath,
            CustomPolygon
        }
    }
}

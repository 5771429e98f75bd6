using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroZo.ViewModels;
using LorroZo;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models;

namespace Views
{
    public sealed class GpsDepthPath : TrackBase, ICloneable
    {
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
            CustomPolygon,
            PlotPolygon,
            ProfilePath,
            IslandOutline,
            CustomPoint
        }

        private LineStyle2 at5Style;
        private GpsDepthPath.ePathType pathType;

        /// <summary>
        /// Each track sample becomes a vertex whose index is its position in the track, starting at
        /// 0.
        /// </summary>
        public GpsDepthPath(GPSDepthTrack baseTrack, double depth_CM = 0, long rowVersion = 0)
            : base(null, depth_CM, rowVersion)
        {
            List<CoordinateRecord> vertices = new List<CoordinateRecord>();
            int i = 0;
            foreach (DepthSample p in baseTrack.Track_points)
            {   
                vertices.Add(new CoordinateRecord(p.Latitude, p.Longitude, i++));
            }

            // Construct Track Path

            pathPoints = new List<CoordinateRecord>(vertices);
            RecalculateExtent();
        }

        public GpsDepthPath(System.Collections.Generic.IEnumerable<CoordinateRecord> points = null, double depth_CM = 0, long rowVersion = 0)
            : base(points, depth_CM, rowVersion)
        {
        }

        public LineStyle2 AT5Style
        {
            get
            {
                return at5Style;
            }
            set
            {
                at5Style = value;
            }
        }

        public GpsDepthPath.ePathType PathType
        {
            get
            {
                return pathType;
            }
            set
            {
                pathType = value;
            }
        }

        public void SetPath(List<CoordinateRecord> p)
        {
            // The caller's list is stored as given, not copied. The cached multiscale paths are
            // dropped and the extent is recomputed so they match the new points.
            pathPoints = p;
            multiscalePaths = null;
            RecalculateExtent();
        }

        public override void AddRange(IEnumerable<CoordinateRecord> points)
        {
            base.AddRange(points);
            // New points invalidate the cached multiscale paths and the extent, just as SetPath
            // does.
            multiscalePaths = null;
            RecalculateExtent();
        }

        public object Clone()
        {
            // The points are cloned one by one, so edits to the clone's vertices do not touch this
            // path.
            var points = new List<CoordinateRecord>();

            foreach (var p in Path)
            {
                points.Add(p.Clone() as CoordinateRecord);
            }

            var track = new GpsDepthPath(points, Depth_cm)
            {
                PathType = PathType
            };

            return track;
        }
    }
}

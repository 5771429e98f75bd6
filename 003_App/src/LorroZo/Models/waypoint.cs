/*
 * Models one waypoint: a validated latitude and longitude, a time, a depth, a symbol, lazily
 * created lists of note and image assets, and a back reference to the WaypointCollection that
 * holds it. is_duplicate compares two waypoints with small tolerances for position and time, and
 * flags can switch off the name or time check. Clone builds a copy with its own assets and symbol
 * that keeps the same Id and owning collection.
 */
using LorroZo.Core.Geo.Geometry;
using System;

namespace LorroZo.Models
{
    public class Waypoint : NamedRecord, ICloneable
    {
        public Waypoint(long id = 0, WaypointCollection waypoint_collection = null)
        {
            Id = id;
            WaypointCollection = waypoint_collection;
            // Symbol reads and writes through this object, so it is created up front.
            WaypointSymbol = new WaypointSymbol();
        }

        private bool dbl_eq(double a, double b)
        {
            // The tolerance is one millionth, so latitudes 50.0000004 and 50.0000001 count as
            // equal.
            return Math.Abs(a - b) < 1e-6;
        }

        private bool dt_eq(DateTimeOffset a, DateTimeOffset b)
        {
            // Times less than one second apart are equal: 10:00:00.4 and 10:00:01.2 differ by 0.8
            // s and match, while times exactly 1 s apart do not.
            return (Math.Abs((a - b).TotalSeconds) < 1);
        }

        /// <summary>
        /// Position must match within dbl_eq's tolerance. When GetFirstFlag() is true the names are
        /// not compared, and when GetSecondFlag() is true the times are not compared. Otherwise the
        /// names must be equal strings and the times within one second of each other.
        /// </summary>
        public bool is_duplicate(Waypoint rhs, LayerFlags duplicate_options)
        {
            if (dbl_eq(Latitude, rhs.Latitude) && dbl_eq(Longitude, rhs.Longitude))
            {
                if (duplicate_options.GetFirstFlag() || Name == rhs.Name)
                {
                    if (duplicate_options.GetSecondFlag() || dt_eq(Time, rhs.Time))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private WaypointCollection waypoint_collection;
        public WaypointCollection WaypointCollection
        {
            get { return waypoint_collection; }
            // Unlike the other setters, this one does not call OnPropertyChanged.
            set { waypoint_collection = value; }
        }

        public WaypointSymbol.eWaypointSymbolId Symbol
        {
            get { return WaypointSymbol.LorrozoSymbol; }
            set
            {
                WaypointSymbol.LorrozoSymbol = value;
                OnPropertyChanged();
            }
        }

        private WaypointSymbol waypoint_symbol;
        public WaypointSymbol WaypointSymbol
        {
            get { return waypoint_symbol; }
            set { waypoint_symbol = value; OnPropertyChanged(); }
        }

        private double latitude = 0;
        public double Latitude
        {
            get { return latitude; }
            set 
            {
                // A value that Point.ValidLatitude rejects is dropped without error, and the
                // previous latitude (initially 0) stays.
                if (Point.ValidLatitude(value))
                {
                    latitude = value;
                    OnPropertyChanged();
                }
            }
        }

        private double longitude = 0;
        public double Longitude
        {
            get { return longitude; }
            set 
            { 
                if(Point.ValidLongitude(value))
                {
                    longitude = value; 
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts at DateTimeOffset.MinValue until a time is assigned.
        /// </summary>
        private DateTimeOffset time = DateTimeOffset.MinValue;
        public DateTimeOffset Time
        {
            get { return time; }
            set { time = value; OnPropertyChanged(); }
        }

        private double depth_cm = 0;
        public double Depth_cm
        {
            get { return depth_cm; }
            set { depth_cm = value; OnPropertyChanged(); }
        }

        private NotifyingCollection<AssetBase> notes;
        public NotifyingCollection<AssetBase> Notes
        {
            // There is no setter; the list is created on first read, so callers add to it rather
            // than replace it.
            get { return notes ?? (notes = new NotifyingCollection<AssetBase>()); }
        }

        private NotifyingCollection<AssetBase> images;
        public NotifyingCollection<AssetBase> Images
        {
            get { return images ?? (images = new NotifyingCollection<AssetBase>()); }
        }

        /// <summary>
        /// Notes, images and the symbol are copied, so the copy gets its own. Id and the owning
        /// collection are kept, so the copy still matches the source by Id.
        /// </summary>
        public object Clone()
        {
            NotifyingCollection<AssetBase> clonedNotes = new NotifyingCollection<AssetBase>();
            foreach(var note in Notes)
            {
                // Each asset is cloned, and the as cast puts null into the list if a clone is not
                // an AssetBase.
                clonedNotes.Add(note.Clone() as AssetBase);
            }

            NotifyingCollection<AssetBase> clonedImages = new NotifyingCollection<AssetBase>();
            foreach(var im in Images)
            {
                clonedImages.Add(im.Clone() as AssetBase);
            }

            // notes and images are set through the backing fields because Notes and Images have no
            // setters. Latitude and Longitude pass through their validating setters again.
            Waypoint waypoint = new Waypoint()
            {
                Id = this.Id,
                WaypointCollection = this.WaypointCollection,
                Latitude = this.Latitude,
                Longitude = this.Longitude,
                Name = this.Name,
                WaypointSymbol = new WaypointSymbol { LorrozoSymbol = Symbol, OriginalName = WaypointSymbol.OriginalName, OriginalNumber = WaypointSymbol.OriginalNumber, OriginalType = WaypointSymbol.OriginalType },
                Time = this.Time,
                Depth_cm = this.Depth_cm,
                notes = clonedNotes,
                images = clonedImages
            };
            return waypoint;
        }
    }
}

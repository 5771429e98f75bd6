namespace LorroZo.BottomHardness
{
    using LorroZo.Models;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Base class for one bottom-type hardness layer. It adjusts raw values with the shared
    /// settings and raises an update whenever those settings or the bottom type change.
    /// </summary>
    public abstract class hardness_layer : ViewModelBase2, IEnumerable<HardnessCell>
    {
        #region members
        private long _id;
        private LorroZo.Models.eBottomType _bottom_type;
        private hardness_settings _hardness_settings;
        private double _max_hardness = 0;
        private double _min_hardness = 0;
        private double _filterless_min_hardness = 0;
        private double _filterless_max_hardness = 0;
        #endregion
        protected hardness_layer(hardness_settings hs_, LorroZo.Models.eBottomType bt_)
        {
            _bottom_type = bt_;
            this.hardness_settings = hs_;
            // The layer subscribes to the settings object and never unsubscribes, so the settings
            // keep every layer built on them reachable.
            hs_.PropertyChanged += OnSettingsChanged;
        }

        /// <summary>
        /// Gets the hardness value for the provided point
        /// </summary>
        public abstract double ValueAt(DepthSample p);

        /// <summary>
        /// Called when the hardness settings have changed
        /// </summary>
        protected abstract void OnHardnessSettingsUpdated();

        /// <summary>
        /// Gets or sets the callback to call when changes occur
        /// </summary>
        public HardnessLayerUpdated HardnessLayerUpdated { get; set; }

        /// <summary>
        /// Gets the hardness settings for the this hardness
        /// </summary>
        public hardness_settings hardness_settings
        {
            get { return _hardness_settings; }
            private set { _hardness_settings = value; }
        }

        /// <summary>
        /// Gets or sets (internal) database id
        /// </summary>
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Gets or sets bottom type
        /// </summary>
        public LorroZo.Models.eBottomType bottom_type
        {
            get { return _bottom_type; }
            set
            {
                _bottom_type = value;
                RaiseChanged();
            }
        }

        protected virtual void OnSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaiseChanged();
        }

        /// <summary>
        /// Gets or sets maximum hardness
        /// </summary>
        public double max_hardness
        {
            get { return _max_hardness; }
            protected set { _max_hardness = value; }
        }

        /// <summary>
        /// gets or sets minimum hardness
        /// </summary>
        public double min_hardness
        {
            get { return _min_hardness; }
            protected set { _min_hardness = value; }
        }
        /// <summary>
        /// Gets or sets the minimum unfiltered hardness
        /// </summary>
        public double filterless_min_hardness
        {
            get { return _filterless_min_hardness; }
            protected set { _filterless_min_hardness = value; }
        }

        /// <summary>
        /// Gets or sets the maximum unfiltered hardness
        /// </summary>
        public double filterless_max_hardness
        {
            get { return _filterless_max_hardness; }
            protected set { _filterless_max_hardness = value; }
        }

        /// <summary>
        /// Raises filter changed events
        /// </summary>
        public void RaiseChanged()
        {
            // The subclass recomputes first, so listeners on HardnessLayerUpdated see the updated
            // values.
            OnHardnessSettingsUpdated();
            if (HardnessLayerUpdated != null)
                HardnessLayerUpdated(this, new HardnessUpdatedArgs());
        }
        #region Iterator
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public abstract IEnumerator<HardnessCell> GetEnumerator();
        #endregion
        #region filter propertes
        /// <summary>
        /// Gets or sets the min value filter
        /// </summary>
        public double min_value_filter
        {
            get
            {
                // With no filter set, the bound falls back to the unfiltered minimum. The setter
                // always stores a value, so after one assignment the fallback stops applying.
                return hardness_settings.min_value_filter == null ? filterless_min_hardness : hardness_settings.min_value_filter.Value;
            }
            set
            {
                hardness_settings.min_value_filter = value;
            }
        }
        public bool apply_filter_values
        {
            get { return hardness_settings.apply_filter_values; }
            set { hardness_settings.apply_filter_values = value; }
        }

        /// <summary>
        /// sets or sets the max hardness filter
        /// </summary>
        public double max_value_filter
        {
            get { return hardness_settings.max_value_filter == null ? filterless_max_hardness : hardness_settings.max_value_filter.Value; }
            set { hardness_settings.max_value_filter = value; }
        }

        public double contrast
        {
            get { return hardness_settings.contrast; }
            set { hardness_settings.contrast = value; }
        }

        public double brightness
        {
            get { return hardness_settings.brightness; }
            set { hardness_settings.brightness = value; }
        }

        public double depth_compensation
        {
            get { return hardness_settings.depth_compensation; }
            set { hardness_settings.depth_compensation = value; }
        }
        #endregion


        /// <summary>
        /// Calculates an adjusted hardness value, optionally filtered
        /// </summary>
        /// <param name="hardness_value"></param>
        /// <param name="depth_ft"></param>
        /// <param name="filtered"></param>
        /// <returns></returns>
        public virtual double ComputeHardness(double hardness_value, double depth_ft, bool filtered)
        {
            // -1 marks a missing reading and passes through without adjustment or clamping.
            if (hardness_value == -1d)
                return -1d;

            if (!filtered)
                return ComputeRaw(hardness_value, depth_ft);
            else
                return ApplyFilter(ComputeRaw(hardness_value, depth_ft));
        }

        protected double ComputeRaw(double hardness_value, double depth_ft)
        {
            if (hardness_value == -1d)
                return -1d;
            // Depth compensation scales with both hardness and depth. For example, hardness 10,
            // contrast 2, brightness 5, depth 20 ft and compensation 0.01 give 20 + 5 + 2 = 27.
            double retvalue = (hardness_value * contrast) + brightness + ((hardness_value * depth_ft) * depth_compensation);
            return retvalue;
        }


        /// <summary>
        /// Clamps an adjusted hardness value to the filter range when filtering is applied
        /// </summary>
        /// <param name="adjusted">Adjusted hardness value</param>
        /// <returns></returns>

        protected double ApplyFilter(double adjusted)
        {
            if (apply_filter_values)
            {
                // The value is clamped into [min, max]. For example, with bounds 0 and 50, 27
                // stays 27 and 60 becomes 50. If min is above max, Math.Max makes min win.
                if (adjusted < min_value_filter || adjusted > max_value_filter) //if we are using the filter, rebase with max and min
                {
                    return Math.Max(Math.Min(adjusted, max_value_filter), min_value_filter);
                }
            }
            return adjusted;
        }
    }
}

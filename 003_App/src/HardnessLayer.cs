/*
 * Base for bottom-hardness layers that enumerate hardness cells. It wraps a HardnessSettings
 * object: the filter, contrast, brightness and depth-compensation properties read and write those
 * settings directly. Every settings PropertyChanged event is forwarded through NotifyChanged,
 * which first lets the subclass react in RaiseChanged and then tells the HardnessLayerUpdated
 * handler which property changed. AdjustValue turns a raw value into a displayed one by applying
 * contrast, brightness and depth compensation, then optionally clamping to the filter range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LorroZo.Models;

public abstract class HardnessLayer : ViewModelBase2, IEnumerable, IEnumerable<HardnessCell>
{
    private ViewModelEventHandler m_hardnessLayerUpdated;
    private HardnessSettings m_hardnessSettings;
    private long m_id;
    private eBottomType m_bottomType;
    private double m_maxHardness;
    private double m_minHardness;
    private double m_filterlessMinHardness;
    private double m_filterlessMaxHardness;

    public abstract double GetHardness(DepthSample sample);

    protected abstract void RaiseChanged();

    public abstract IEnumerator<HardnessCell> GetEnumerator();

    protected HardnessLayer(HardnessSettings settings, eBottomType bottomType)
    {
        m_bottomType = bottomType;
        hardness_settings = settings;
        // The wrapper setters below raise nothing themselves, so any notification for them arrives
        // through this subscription.
        settings.PropertyChanged += OnSettingsPropertyChanged;
    }

    public ViewModelEventHandler HardnessLayerUpdated
    {
        get { return m_hardnessLayerUpdated; }
        set { m_hardnessLayerUpdated = value; }
    }

    public HardnessSettings hardness_settings
    {
        get { return m_hardnessSettings; }
        private set { m_hardnessSettings = value; }
    }

    public long Id
    {
        get { return m_id; }
        set { m_id = value; }
    }

    public eBottomType bottom_type
    {
        get { return m_bottomType; }
        set
        {
            m_bottomType = value;
            NotifyChanged(StringTable.Lookup(303942166));
        }
    }

    protected virtual void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NotifyChanged(e.PropertyName);
    }

    /// <summary>
    /// Only subclasses can set the four hardness bounds; the filterless pair is the fallback range
    /// used when the settings hold no filter value.
    /// </summary>
    public double max_hardness
    {
        get { return m_maxHardness; }
        protected set { m_maxHardness = value; }
    }

    public double min_hardness
    {
        get { return m_minHardness; }
        protected set { m_minHardness = value; }
    }

    public double filterless_min_hardness
    {
        get { return m_filterlessMinHardness; }
        protected set { m_filterlessMinHardness = value; }
    }

    public double filterless_max_hardness
    {
        get { return m_filterlessMaxHardness; }
        protected set { m_filterlessMaxHardness = value; }
    }

    public void NotifyChanged(string propertyName)
    {
        // RaiseChanged runs even when no update handler is attached.
        RaiseChanged();
        var handler = HardnessLayerUpdated;
        if (handler == null)
            return;

        var args = new HardnessUpdatedArgs();
        args.SetData(propertyName);
        handler.Invoke(this, args);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public double min_value_filter
    {
        get
        {
            // A null setting means no user filter, so the layer's own filterless minimum applies.
            if (hardness_settings.min_value_filter.HasValue)
                return hardness_settings.min_value_filter.Value;

            return filterless_min_hardness;
        }
        set { hardness_settings.min_value_filter = value; }
    }

    public bool apply_filter_values
    {
        get { return hardness_settings.apply_filter_values; }
        set { hardness_settings.apply_filter_values = value; }
    }

    public double max_value_filter
    {
        get
        {
            if (hardness_settings.max_value_filter.HasValue)
                return hardness_settings.max_value_filter.Value;

            return filterless_max_hardness;
        }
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

    public virtual double AdjustValue(double value, double depth, bool applyFilter)
    {
        // -1 is a marker value and is passed through untouched, skipping both adjustments.
        if (value == -1)
            return -1;

        if (!applyFilter)
            return ApplyContrastBrightness(value, depth);

        return ApplyValueFilter(ApplyContrastBrightness(value, depth));
    }

    protected double ApplyContrastBrightness(double value, double depth)
    {
        if (value == -1)
            return -1;

        // With value 10, contrast 1.5, brightness 2, depth 4 and compensation 0.1, the result is
        // 15 + 2 + 4 = 21.
        return value * contrast + brightness + value * depth * depth_compensation;
    }

    protected double ApplyValueFilter(double value)
    {
        if (apply_filter_values)
        {
            // Clamps into the filter range: with a range of 0 to 20, 21 becomes 20. If the minimum
            // exceeds the maximum, the minimum wins.
            if (value < min_value_filter || value > max_value_filter)
                return Math.Max(Math.Min(value, max_value_filter), min_value_filter);
        }
        return value;
    }
}

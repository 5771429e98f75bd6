/*
 * Keeps hardness layers keyed by bottom type and forwards each layer's update to one subscriber,
 * restamping the event arguments with that layer's bottom type. AddHardnessLayer stores a layer
 * and subscribes to its update event in one step, once per bottom type. Both collections are
 * created on first access.
 */
using System.Collections.Generic;
using LorroZo.Models;

public class BottomHardnessSource : ViewModelBase2
{
    private ChangeEventHandler hardnessupdated;
    private List<eBottomType> availablehardnesstypes;
    private Dictionary<eBottomType, HardnessLayer> hardnesslayers;

    /// <summary>
    /// Builds new arguments that carry the sending layer's bottom_type plus the original data, so
    /// the subscriber can tell which layer changed; the sender must be a HardnessLayer.
    /// </summary>
    protected void OnHardnessUpdated(object sender, HardnessUpdatedArgs e)
    {
        if (hardnessupdated != null)
        {
            HardnessUpdatedArgs args = new HardnessUpdatedArgs();
            args.SetBottomType((sender as HardnessLayer).bottom_type);
            args.SetData(e.GetData());
            hardnessupdated(this, args);
        }
    }

    /// <summary>
    /// This is a plain delegate property, so assigning it replaces any earlier handler rather than
    /// adding one.
    /// </summary>
    public ChangeEventHandler HardnessUpdated
    {
        get { return hardnessupdated; }
        set { hardnessupdated = value; }
    }

    public List<eBottomType> AvailableHardnessTypes
    {
        get
        {
            if (availablehardnesstypes == null)
            {
                availablehardnesstypes = new List<eBottomType>();
            }

            return availablehardnesstypes;
        }
    }

    public Dictionary<eBottomType, HardnessLayer> HardnessLayers
    {
        get
        {
            if (hardnesslayers == null)
            {
                hardnesslayers = new Dictionary<eBottomType, HardnessLayer>();
            }

            return hardnesslayers;
        }
    }

    /// <summary>
    /// Counts AvailableHardnessTypes, not HardnessLayers, so adding layers alone does not make this
    /// true.
    /// </summary>
    public bool HasHardness
    {
        get { return AvailableHardnessTypes.Count > 0; }
    }

    /// <summary>
    /// A layer whose bottom_type is already present is neither stored nor subscribed, so each
    /// bottom type forwards updates from exactly one layer.
    /// </summary>
    public void AddHardnessLayer(HardnessLayer hardnessLayer)
    {
        if (!HardnessLayers.ContainsKey(hardnessLayer.bottom_type))
        {
            hardnessLayer.HardnessLayerUpdated += OnHardnessUpdated;
            HardnessLayers[hardnessLayer.bottom_type] = hardnessLayer;
        }
    }
}

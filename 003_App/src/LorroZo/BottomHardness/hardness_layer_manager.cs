using LorroZo.Models;
using System.Collections.Generic;
using System.Windows;
namespace LorroZo.BottomHardness
{
    /// <summary>
    /// Holds the hardness layers keyed by bottom type and turns a layer's change callback into a
    /// manager-level HardnessUpdated event that carries that layer's bottom type.
    /// </summary>
    public abstract class hardness_layer_manager : ViewModelBase2
    {
        public hardness_layer_manager()
        {
        }

        /// <summary>
        /// Gets or sets the callback for an update to all the hardness layers
        /// </summary>
        public HardnessUpdated HardnessUpdated { get; set; }
        #region properties
        private List<LorroZo.Models.eBottomType> _hardnesstypes;

        /// <summary>
        /// Gets a list of available hardness types
        /// </summary>
        public List<eBottomType> AvailableHardnessTypes
        {
            get
            {
                // The list is created on first read and is never null, so HasHardness is false
                // until types are added.
                if (_hardnesstypes == null)
                    _hardnesstypes = new List<eBottomType>();
                return _hardnesstypes;
            }
        }

        Dictionary<LorroZo.Models.eBottomType, hardness_layer> _hardness_layers;
        /// <summary>
        /// Gets a dictionary of available hardness by offset layer
        /// </summary>
        public Dictionary<LorroZo.Models.eBottomType, hardness_layer> HardnessLayers
        {
            get
            {
                if (_hardness_layers == null)
                    _hardness_layers = new Dictionary<eBottomType, hardness_layer>();
                return _hardness_layers;
            }
        }

        public bool HasHardness { get { return AvailableHardnessTypes.Count > 0; } }
        #endregion
        protected void OnLayerChanged(object sender, HardnessUpdatedArgs e)
        {
            if (HardnessUpdated != null)
            {
                HardnessUpdatedArgs args = new HardnessUpdatedArgs();
                // The sender must be a hardness_layer. Any other sender makes the cast null, and
                // reading bottom_type then throws.
                args.SetBottomType((sender as hardness_layer).bottom_type);
                HardnessUpdated(this, args);
            }
        }
    }
}

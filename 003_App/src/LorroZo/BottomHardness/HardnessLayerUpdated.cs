/*
 * Handler signature for hardness layer updates that carries a HardnessUpdatedArgs payload.
 */
namespace LorroZo.BottomHardness
{
    public delegate void HardnessLayerUpdated(object sender, HardnessUpdatedArgs e);
}

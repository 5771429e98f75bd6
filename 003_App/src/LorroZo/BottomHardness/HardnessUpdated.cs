/*
 * Handler signature for hardness updates, taking a sender and HardnessUpdatedArgs.
 */
namespace LorroZo.BottomHardness
{
    public delegate void HardnessUpdated(object sender, HardnessUpdatedArgs e);
}

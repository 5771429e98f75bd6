/*
 * Enumerates three colour choices, Common, Indigo and NOS, for Lowrance files.
 */
namespace LorroZo.FileHandling.Lowrance
{
    public enum eLowranceColor { Common, Indigo, NOS }
}

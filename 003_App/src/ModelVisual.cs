/*
 * Sealed ModelVisual3D subtype that adds no members or behaviour.
 */
using System.Windows.Media.Media3D;

public sealed class ModelVisual : ModelVisual3D
{
}

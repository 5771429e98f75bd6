/*
 * Manipulator whose reset applies the given position and directions through the base class and
 * then sets the rotation back to identity.
 */
using SharpDX;

public sealed class OrientationResetter : ManipulatorBase
{
    public OrientationResetter()
    {
    }

    public override void ResetOrientation(Vector3 position, Vector3 lookDirection, Vector3 upDirection)
    {
        base.SetOrientation(position, lookDirection, upDirection);
        Rotation = Quaternion.Identity;
    }
}

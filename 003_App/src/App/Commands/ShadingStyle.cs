/*
 * Two shading styles; Band is zero, so it is the default.
 */
namespace App.Commands
{
    public enum ShadingStyle
    {
        Band = 0,
        Gradient
    }
}

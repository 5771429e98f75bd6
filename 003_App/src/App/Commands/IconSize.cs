/*
 * Two icon sizes; Small is zero, so an unset value is Small.
 */
namespace App.Commands
{
    public enum IconSize
    {
        Small = 0,
        Large
    }
}

/*
 * Match modes, where None at zero is the default value.
 */
namespace App.Commands
{
    public enum MatchMode
    {
        None = 0,
        Exact,
        Partial
    }
}

/*
 * Two overlap states; Overlapping is zero and so the default.
 */
namespace App.Commands
{
    public enum OverlapState
    {
        Overlapping = 0,
        NotOverlapping
    }
}

/*
 * Selectable views; ContourMap is zero, so it is the default.
 */
namespace LorroZo.ViewModels
{
    public enum eSelectedView
    {
        ContourMap,
        _3DModel,
        CompositeTrack,
    }
}

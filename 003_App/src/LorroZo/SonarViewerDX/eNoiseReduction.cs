/*
 * Offers two noise reduction strengths; Light is zero and the default.
 */
namespace LorroZo.SonarViewerDX
{
    public enum eNoiseReduction { Light, Strong };
}

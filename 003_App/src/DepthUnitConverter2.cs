/*
 * Converts a depth given in one of four units and a sign convention into centimetres, by
 * multiplying with one factor fixed in the constructor.
 */
using LorroZo.FileHandling.CSV;
using LorroZo.ViewModels;

public sealed class DepthUnitConverter2
{

    private readonly float scaleFactor;

    public DepthUnitConverter2(eDepthSignTypes depthSign, eCSVDepthUnits depthUnit)
    {
        int signValue = depthSign == eDepthSignTypes.Positive ? 1 : -1;

        // For example, Feet with a Negative sign gives a factor of −30.48, so a depth of 2 becomes
        // −60.96. A unit not listed here leaves the factor at 0, so every converted depth is 0.
        switch (depthUnit)
        {
            case eCSVDepthUnits.Centimetres:
                scaleFactor = (1 * signValue);
                break;
            case eCSVDepthUnits.Feet:
                scaleFactor = 30.48f * signValue;
                break;
            case eCSVDepthUnits.Metres:
                scaleFactor = 100 * signValue;
                break;
            case eCSVDepthUnits.Fathoms:
                scaleFactor = 182.88f * signValue;
                break;
        }
    }

    public float ConvertDepth(float depth)
    {
        return depth * scaleFactor;
    }
}

internal abstract class SmoothingKernel
{
    protected int radius;
    protected int width;

    internal abstract float[] Apply(
        float[] values,
        out float[] previousValues);

    protected SmoothingKernel(int range)
    {
        radius = range;
        // Window spans the centre sample plus radius on each side, so range 2 gives width 5.
        width = range * 2 + 1;
    }
}

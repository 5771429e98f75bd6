internal struct DepthSample2
{
    internal float Magnitude;
    internal int Index;

    internal DepthSample2(float magnitude, int index)
    {
        Magnitude = magnitude;
        Index = index;
    }
}

/// <summary>
/// Declares value types whose sequential field order, with private padding fields where needed,
/// sizes each in 16-byte multiples: SurveyVector 32 bytes, ColourStop 16, RenderConstants 64 and
/// ShaderSettings 64.
/// </summary>
public struct SurveyVector
{
    public float X;
    public float Y;
    public float Z;
    public float Roll;
    public float Pitch;
    /// <summary>
    /// Three pad floats bring five data floats up to eight, 32 bytes.
    /// </summary>
    private readonly float pad1;
    private readonly float pad2;
    private readonly float pad3;
}

public struct ColourStop
{
    public float Red;
    public float Green;
    public float Blue;
    public int Position;
}

public struct RenderConstants
{
    public float Ambient;
    public float Diffuse;
    public float Specular;
    public float Shininess;
    public float LightX;
    public float LightY;
    /// <summary>
    /// Mode is an int placed between LightY and LightZ, so LightZ sits at byte offset 28;
    /// reordering fields shifts every later offset.
    /// </summary>
    public int Mode;
    public float LightZ;
    public float ViewX;
    public float ViewY;
    public float ViewZ;
    public float Opacity;
    public float Scale;
    private float pad1;
    private float pad2;
    private float pad3;
}

public struct ShaderSettings
{
    public float PortLowerLimit;
    public float PortUpperLimit;
    public float StarboardLowerLimit;
    public float StarboardUpperLimit;
    public float RangeStart;
    public float RangeEnd;
    public float Brightness;
    public float Contrast;
    public float Opacity;
    public float AGInfluence;
    public int SegmentId;
    /// <summary>
    /// In the sequential layout, Enabled is padded out to four bytes before ZOrderDepth. The whole
    /// struct is 16 slots, 64 bytes.
    /// </summary>
    public bool Enabled;
    public float ZOrderDepth;
    public float SegmentCount;
    public float DepthOffset;
    private int pad;
}

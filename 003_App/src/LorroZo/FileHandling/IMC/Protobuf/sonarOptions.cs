/*
 * Carries the options for sonar output as a protobuf-net message: unit and point-Z flags, a filter
 * mode with quality and angle, a projection and depth inversion. Members equal to their
 * DefaultValue are skipped when writing, and a field missing on read leaves the C# initial value
 * in place, so initializer and DefaultValue must match. Unrecognized fields go to the extension
 * object.
 */
using System;
using System.ComponentModel;
using ProtoBuf;
#pragma warning disable CS1591, CS0612, CS3021

namespace LorroZo.FileHandling.IMC.Protobuf
{
  [ProtoContract(Name = "sonarOptions")]
  [Serializable]
  public sealed class sonarOptions : IExtensible
  {
    private bool _outputMeters;
    private bool _outputPointZ;
    /// <summary>
    /// eFI_None is 2, not 0, so this initializer is what makes a new instance match the
    /// DefaultValue. Without it the field would start as eFI_InterpolatedEstimated, and that value
    /// would be written to the wire.
    /// </summary>
    private sonarOptions.eFilterInterpolated _filterInterpolated = sonarOptions.eFilterInterpolated.eFI_None;
    private uint _filterQuality;
    private double _filterAngle;
    /// <summary>
    /// Starts at 0, which is eP_GeographicWGS84, so it matches the DefaultValue without an
    /// initializer.
    /// </summary>
    private sonarOptions.eProjection _projection;
    private bool _invertDepths;
    private IExtension extensionObject;

    [DefaultValue(false)]
    [ProtoMember(1, IsRequired = false, Name = "outputMeters", DataFormat = DataFormat.Default)]
    public bool OutputMeters
    {
      get { return this._outputMeters; }
      set { this._outputMeters = value; }
    }

    [DefaultValue(false)]
    [ProtoMember(2, IsRequired = false, Name = "outputPointZ", DataFormat = DataFormat.Default)]
    public bool OutputPointZ
    {
      get { return this._outputPointZ; }
      set { this._outputPointZ = value; }
    }

    [DefaultValue(sonarOptions.eFilterInterpolated.eFI_None)]
    [ProtoMember(3, IsRequired = false, Name = "filterInterpolated", DataFormat = DataFormat.TwosComplement)]
    public sonarOptions.eFilterInterpolated FilterInterpolated
    {
      get { return this._filterInterpolated; }
      set { this._filterInterpolated = value; }
    }

    [DefaultValue(0L)]
    [ProtoMember(4, IsRequired = false, Name = "filterQuality", DataFormat = DataFormat.TwosComplement)]
    public uint FilterQuality
    {
      get { return this._filterQuality; }
      set { this._filterQuality = value; }
    }

    [ProtoMember(5, IsRequired = false, Name = "filterAngle", DataFormat = DataFormat.TwosComplement)]
    [DefaultValue(0.0)]
    public double FilterAngle
    {
      get { return this._filterAngle; }
      set { this._filterAngle = value; }
    }

    [DefaultValue(sonarOptions.eProjection.eP_GeographicWGS84)]
    [ProtoMember(6, IsRequired = false, Name = "projection", DataFormat = DataFormat.TwosComplement)]
    public sonarOptions.eProjection Projection
    {
      get { return this._projection; }
      set { this._projection = value; }
    }

    [DefaultValue(false)]
    [ProtoMember(7, IsRequired = false, Name = "invertDepths", DataFormat = DataFormat.Default)]
    public bool InvertDepths
    {
      get { return this._invertDepths; }
      set { this._invertDepths = value; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// The wire values are the integers shown. The default member sits last, at 2.
    /// </summary>
    [ProtoContract(Name = "eFilterInterpolated")]
    public enum eFilterInterpolated
    {
      [ProtoEnum(Name = "eFI_InterpolatedEstimated")]
      eFI_InterpolatedEstimated = 0,
      [ProtoEnum(Name = "eFI_Estimated")]
      eFI_Estimated = 1,
      [ProtoEnum(Name = "eFI_None")]
      eFI_None = 2,
    }

    /// <summary>
    /// This is a separate nested type from the projection enums in the other option classes, even
    /// though the names and numbers match, so passing a value between them needs an explicit cast.
    /// </summary>
    [ProtoContract(Name = "eProjection")]
    public enum eProjection
    {
      [ProtoEnum(Name = "eP_GeographicWGS84")]
      eP_GeographicWGS84 = 0,
      [ProtoEnum(Name = "eP_MercatorLowrance")]
      eP_MercatorLowrance = 1,
      [ProtoEnum(Name = "eP_MercatorWeb")]
      eP_MercatorWeb = 2,
      [ProtoEnum(Name = "eP_MercatorWGS84")]
      eP_MercatorWGS84 = 3,
    }
  }
}

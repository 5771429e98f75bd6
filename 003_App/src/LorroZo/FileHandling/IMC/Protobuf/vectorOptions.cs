/*
 * Defines vector conversion options as a protobuf-net message: XML and ocean flags, a projection,
 * three draw-over-raster integers for points, lines and areas, geometry grouping and two buffer
 * sizes. A member whose value equals its DefaultValue is left out when writing, and a field absent
 * when reading keeps its C# initial value. Every default here is the type's zero value or an
 * initializer equal to it, so both paths agree. Unrecognized fields are held in the extension
 * object.
 */
using System;
using System.ComponentModel;
using ProtoBuf;
#pragma warning disable CS1591, CS0612, CS3021

namespace LorroZo.FileHandling.IMC.Protobuf
{
  [ProtoContract(Name = "vectorOptions")]
  [Serializable]
  public sealed class vectorOptions : IExtensible
  {
    private bool _autoCreateXml;
    private bool _skipOsmOceans;
    /// <summary>
    /// The initializer restates the zero value eP_GeographicWGS84. Changing it without also
    /// changing the DefaultValue would make new instances disagree with what a message missing this
    /// field reads as.
    /// </summary>
    private vectorOptions.eProjection _projection = vectorOptions.eProjection.eP_GeographicWGS84;
    private int _drawOverRasterPoint;
    private int _drawOverRasterLine;
    private int _drawOverRasterArea;
    private bool _groupGeometry;
    private double _baseMapBlockBuffer;
    private bool _pointDrawingObjects;
    private double _baseMapMercatorBuffer;
    private IExtension extensionObject;

    [DefaultValue(false)]
    [ProtoMember(1, IsRequired = false, Name = "autoCreateXml", DataFormat = DataFormat.Default)]
    public bool AutoCreateXml
    {
      get { return this._autoCreateXml; }
      set { this._autoCreateXml = value; }
    }

    [DefaultValue(false)]
    [ProtoMember(2, IsRequired = false, Name = "skipOsmOceans", DataFormat = DataFormat.Default)]
    public bool SkipOsmOceans
    {
      get { return this._skipOsmOceans; }
      set { this._skipOsmOceans = value; }
    }

    [DefaultValue(vectorOptions.eProjection.eP_GeographicWGS84)]
    [ProtoMember(3, IsRequired = false, Name = "projection", DataFormat = DataFormat.TwosComplement)]
    public vectorOptions.eProjection Projection
    {
      get { return this._projection; }
      set { this._projection = value; }
    }

    /// <summary>
    /// Signed ints with TwosComplement are written as plain varints, so a negative value takes ten
    /// bytes on the wire.
    /// </summary>
    [ProtoMember(4, IsRequired = false, Name = "drawOverRasterPoint", DataFormat = DataFormat.TwosComplement)]
    [DefaultValue(0)]
    public int DrawOverRasterPoint
    {
      get { return this._drawOverRasterPoint; }
      set { this._drawOverRasterPoint = value; }
    }

    [ProtoMember(5, IsRequired = false, Name = "drawOverRasterLine", DataFormat = DataFormat.TwosComplement)]
    [DefaultValue(0)]
    public int DrawOverRasterLine
    {
      get { return this._drawOverRasterLine; }
      set { this._drawOverRasterLine = value; }
    }

    [ProtoMember(6, IsRequired = false, Name = "drawOverRasterArea", DataFormat = DataFormat.TwosComplement)]
    [DefaultValue(0)]
    public int DrawOverRasterArea
    {
      get { return this._drawOverRasterArea; }
      set { this._drawOverRasterArea = value; }
    }

    [DefaultValue(false)]
    [ProtoMember(7, IsRequired = false, Name = "groupGeometry", DataFormat = DataFormat.Default)]
    public bool GroupGeometry
    {
      get { return this._groupGeometry; }
      set { this._groupGeometry = value; }
    }

    [ProtoMember(8, IsRequired = false, Name = "baseMapBlockBuffer", DataFormat = DataFormat.TwosComplement)]
    [DefaultValue(0.0)]
    public double BaseMapBlockBuffer
    {
      get { return this._baseMapBlockBuffer; }
      set { this._baseMapBlockBuffer = value; }
    }

    [DefaultValue(false)]
    [ProtoMember(9, IsRequired = false, Name = "pointDrawingObjects", DataFormat = DataFormat.Default)]
    public bool PointDrawingObjects
    {
      get { return this._pointDrawingObjects; }
      set { this._pointDrawingObjects = value; }
    }

    [DefaultValue(0.0)]
    [ProtoMember(10, IsRequired = false, Name = "baseMapMercatorBuffer", DataFormat = DataFormat.TwosComplement)]
    public double BaseMapMercatorBuffer
    {
      get { return this._baseMapMercatorBuffer; }
      set { this._baseMapMercatorBuffer = value; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// Wire values run from 0 to 3. Because 0 is also the default, an unset projection is not
    /// serialized.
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

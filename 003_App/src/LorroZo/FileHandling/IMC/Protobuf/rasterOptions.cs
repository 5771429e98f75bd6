/*
 * Holds raster conversion options as a protobuf-net message contract. Each property maps a private
 * field to a numbered proto field, and the nested enums give the allowed values for caching, map
 * type, projection and compression. When writing, protobuf-net skips a member whose value equals
 * its DefaultValue. When reading a message that lacks a field, the field keeps its C# initial
 * value, so each initializer and DefaultValue pair must agree. Fields the contract does not know
 * are kept in the extension object so they survive a read and write round trip.
 */
using System;
using System.ComponentModel;
using ProtoBuf;
#pragma warning disable CS1591, CS0612, CS3021

namespace LorroZo.FileHandling.IMC.Protobuf
{
  [ProtoContract(Name = "rasterOptions")]
  [Serializable]
  public sealed class rasterOptions : IExtensible
  {
    private bool _filterOutput;
    private string _filterShapefile = string.Empty;
    private rasterOptions.eRasterCaching _caching;
    /// <summary>
    /// eCustomMapType has no member with value 0, so this initializer sets the field to the
    /// DefaultValue member. Without it a new instance would hold 0, which is not a defined value
    /// and does not equal the DefaultValue, so it would be written out.
    /// </summary>
    private rasterOptions.eCustomMapType _rasterMapType = rasterOptions.eCustomMapType.eCMT_Two;
    private rasterOptions.eProjection _projection;
    private uint _filterOutputPrecise;
    private rasterOptions.eCompressFormat _compression;
    private uint _alphaThreshold;
    private double _underZoom;
    private double _overZoom;
    /// <summary>
    /// Holds the unrecognized fields. It stays null until GetExtensionObject creates it on demand.
    /// </summary>
    private IExtension extensionObject;

    [DefaultValue(false)]
    [ProtoMember(1, IsRequired = false, Name = "filterOutput", DataFormat = DataFormat.Default)]
    public bool FilterOutput
    {
      get { return this._filterOutput; }
      set { this._filterOutput = value; }
    }

    [DefaultValue("")]
    [ProtoMember(2, IsRequired = false, Name = "filterShapefile", DataFormat = DataFormat.Default)]
    public string FilterShapefile
    {
      get { return this._filterShapefile; }
      set { this._filterShapefile = value; }
    }

    [DefaultValue(rasterOptions.eRasterCaching.eRC_Unused)]
    [ProtoMember(3, IsRequired = false, Name = "caching", DataFormat = DataFormat.TwosComplement)]
    public rasterOptions.eRasterCaching Caching
    {
      get { return this._caching; }
      set { this._caching = value; }
    }

    [DefaultValue(rasterOptions.eCustomMapType.eCMT_Two)]
    [ProtoMember(4, IsRequired = false, Name = "rasterMapType", DataFormat = DataFormat.TwosComplement)]
    public rasterOptions.eCustomMapType RasterMapType
    {
      get { return this._rasterMapType; }
      set { this._rasterMapType = value; }
    }

    [DefaultValue(rasterOptions.eProjection.eP_GeographicWGS84)]
    [ProtoMember(5, IsRequired = false, Name = "projection", DataFormat = DataFormat.TwosComplement)]
    public rasterOptions.eProjection Projection
    {
      get { return this._projection; }
      set { this._projection = value; }
    }

    [DefaultValue(0L)]
    [ProtoMember(6, IsRequired = false, Name = "filterOutputPrecise", DataFormat = DataFormat.TwosComplement)]
    public uint FilterOutputPrecise
    {
      get { return this._filterOutputPrecise; }
      set { this._filterOutputPrecise = value; }
    }

    [DefaultValue(rasterOptions.eCompressFormat.eCF_Uncompressed)]
    [ProtoMember(7, IsRequired = false, Name = "compression", DataFormat = DataFormat.TwosComplement)]
    public rasterOptions.eCompressFormat Compression
    {
      get { return this._compression; }
      set { this._compression = value; }
    }

    [DefaultValue(0L)]
    [ProtoMember(8, IsRequired = false, Name = "alphaThreshold", DataFormat = DataFormat.TwosComplement)]
    public uint AlphaThreshold
    {
      get { return this._alphaThreshold; }
      set { this._alphaThreshold = value; }
    }

    [DefaultValue(0.0)]
    [ProtoMember(9, IsRequired = false, Name = "underZoom", DataFormat = DataFormat.TwosComplement)]
    public double UnderZoom
    {
      get { return this._underZoom; }
      set { this._underZoom = value; }
    }

    [DefaultValue(0.0)]
    [ProtoMember(10, IsRequired = false, Name = "overZoom", DataFormat = DataFormat.TwosComplement)]
    public double OverZoom
    {
      get { return this._overZoom; }
      set { this._overZoom = value; }
    }

    /// <summary>
    /// Called by protobuf-net. With createIfMissing false it may return null when no unknown fields
    /// were read. With true it allocates the store into extensionObject through the ref.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// Enum values travel as their integers, so the numbers, not the names, must stay stable; for
    /// example eCMT_Satellite goes on the wire as 5.
    /// </summary>
    [ProtoContract(Name = "eCustomMapType")]
    public enum eCustomMapType
    {
      [ProtoEnum(Name = "eCMT_Two")]
      eCMT_Two = 2,
      [ProtoEnum(Name = "eCMT_ShadedRelief")]
      eCMT_ShadedRelief = 3,
      [ProtoEnum(Name = "eCMT_Topographic")]
      eCMT_Topographic = 4,
      [ProtoEnum(Name = "eCMT_Satellite")]
      eCMT_Satellite = 5,
      [ProtoEnum(Name = "eCMT_RNC")]
      eCMT_RNC = 6,
    }

    /// <summary>
    /// Members rise from eRC_Unused at 0, which is also the field's implicit start value and its
    /// DefaultValue, so caching left unset is not written.
    /// </summary>
    [ProtoContract(Name = "eRasterCaching")]
    public enum eRasterCaching
    {
      [ProtoEnum(Name = "eRC_Unused")]
      eRC_Unused = 0,
      [ProtoEnum(Name = "eRC_10M")]
      eRC_10M = 1,
      [ProtoEnum(Name = "eRC_50M")]
      eRC_50M = 2,
      [ProtoEnum(Name = "eRC_100M")]
      eRC_100M = 3,
      [ProtoEnum(Name = "eRC_200M")]
      eRC_200M = 4,
      [ProtoEnum(Name = "eRC_500M")]
      eRC_500M = 5,
      [ProtoEnum(Name = "eRC_Unlimited")]
      eRC_Unlimited = 6,
    }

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

    /// <summary>
    /// Written as 0 or 1; 0 is the default, so uncompressed output adds nothing to the message.
    /// </summary>
    [ProtoContract(Name = "eCompressFormat")]
    public enum eCompressFormat
    {
      [ProtoEnum(Name = "eCF_Uncompressed")]
      eCF_Uncompressed = 0,
      [ProtoEnum(Name = "eCF_ZLib")]
      eCF_ZLib = 1,
    }
  }
}

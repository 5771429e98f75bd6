/*
 * Declares protobuf-net message contracts for an options tree rooted at imcOptions, which holds a
 * processing mode plus repeated lists of setting and option messages. Each message keeps its data
 * in private fields behind properties tagged with a ProtoMember field number and wire name. The
 * numbers, not the property names, identify fields in the encoded stream, so they must stay stable
 * for stored data to read back. Scalar fields carry a DefaultValue matching their field
 * initializer: protobuf-net skips writing a value equal to it and keeps the initializer value when
 * the field is absent. Each message implements IExtensible so fields it has no member for are kept
 * and written back out.
 */
using ProtoBuf;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace LorroZo.FileHandling.IMC.Protobuf
{

/// <summary>
/// Atlas output options. The nested enums define the allowed version and encryption values, and
/// each member's number is what goes on the wire.
/// </summary>
[global::System.Serializable, ProtoContract(Name=@"atlasOptions")]
  public sealed class atlasOptions : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// The initializer is needed because default(eAtlasVersion) would be 0, which is not a declared
    /// member. With it, both a new instance and a stream without field 1 yield eAV_12, matching
    /// AT5ExportOptions.AtlasVersion.
    /// </summary>
    private atlasOptions.eAtlasVersion _version = atlasOptions.eAtlasVersion.eAV_12;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"version", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(atlasOptions.eAtlasVersion.eAV_12)]
    public atlasOptions.eAtlasVersion Version { get { return _version; } set { _version = value; } }

    /// <summary>
    /// Has no initializer, so it starts at 0, which is eE_Unencrypted and agrees with the
    /// DefaultValue. An unencrypted setting is therefore never written to the stream.
    /// </summary>
    private atlasOptions.eEncryption _encryption;
    [global::System.ComponentModel.DefaultValue(atlasOptions.eEncryption.eE_Unencrypted)]
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"encryption", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public atlasOptions.eEncryption Encryption { get { return _encryption; } set { _encryption = value; } }

    /// <summary>
    /// Starts as an empty string so Description is not null on a fresh instance. An empty
    /// description equals the default and is omitted when serialized.
    /// </summary>
    private string _description = "";
    [global::System.ComponentModel.DefaultValue("")]
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"description", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Description { get { return _description; } set { _description = value; } }

    private bool _projectBasedNaming = false;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"projectBasedNaming", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(false)]
    public bool ProjectBasedNaming { get { return _projectBasedNaming; } set { _projectBasedNaming = value; } }

    private bool _mapWrapper = false;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"mapWrapper", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(false)]
    public bool MapWrapper { get { return _mapWrapper; } set { _mapWrapper = value; } }
    /// <summary>
    /// Holds fields read from a stream that this contract has no member for. GetExtensionObject
    /// passes the field by ref to protobuf-net, which creates the store only when createIfMissing
    /// is true, so unknown fields survive a read followed by a rewrite.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      /// <summary>
      /// The member values are not contiguous (6, 7, 10, 12, 13). Casting some other integer such
      /// as 8 to this enum compiles but names no member.
      /// </summary>
      [global::ProtoBuf.ProtoContract(Name=@"eAtlasVersion")]
      public enum eAtlasVersion
      {
            
        [global::ProtoBuf.ProtoEnum(Name=@"eAV_6")]
        eAV_6 = 6,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eAV_7")]
        eAV_7 = 7,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eAV_10")]
        eAV_10 = 10,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eAV_12")]
        eAV_12 = 12,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eAV_13")]
        eAV_13 = 13
      }
      [global::ProtoBuf.ProtoContract(Name=@"eEncryption")]
      public enum eEncryption
      {
            
        [global::ProtoBuf.ProtoEnum(Name=@"eE_Unencrypted")]
        eE_Unencrypted = 0,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eE_EncryptCard")]
        eE_EncryptCard = 1,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eE_EncryptStore")]
        eE_EncryptStore = 2,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eE_EncryptTestData")]
        eE_EncryptTestData = 3
      }

  }

  /// <summary>
  /// Maps one destination field to a source type, value and field, all plain strings that default
  /// to empty. An all-default entry encodes as an empty message, yet it still counts as one element
  /// when placed in attributeSettings.FieldSettings.
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"attributeFieldSetting")]
  public sealed class attributeFieldSetting : global::ProtoBuf.IExtensible
  {
    private string _destField = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"destField", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string DestField { get { return _destField; } set { _destField = value; } }

    private string _srcType = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"srcType", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string SrcType { get { return _srcType; } set { _srcType = value; } }

    private string _srcValue = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"srcValue", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string SrcValue { get { return _srcValue; } set { _srcValue = value; } }

    private string _srcField = "";
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"srcField", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string SrcField { get { return _srcField; } set { _srcField = value; } }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  [global::System.Serializable, ProtoContract(Name=@"attributeOptions")]
  public sealed class attributeOptions : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Has no initializer, so it starts at 0, which is eP_GeographicWGS84 and matches its
    /// DefaultValue.
    /// </summary>
    private attributeOptions.eProjection _projection;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"projection", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(attributeOptions.eProjection.eP_GeographicWGS84)]
    public attributeOptions.eProjection Projection { get { return _projection; } set { _projection = value; } }

    /// <summary>
    /// new double() is 0.0, the same as default(double) in the DefaultValue, so a zero buffer is
    /// left out of the stream and reads back as 0.0. The other doubles in this message follow the
    /// same pattern.
    /// </summary>
    private double _declutterBuffer = new double();
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"declutterBuffer", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(double))]
    public double DeclutterBuffer { get { return _declutterBuffer; } set { _declutterBuffer = value; } }

    private bool _declutterGrouping = false;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"declutterGrouping", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(false)]
    public bool DeclutterGrouping { get { return _declutterGrouping; } set { _declutterGrouping = value; } }

    private double _generalization = new double();
    [global::System.ComponentModel.DefaultValue(default(double))]
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"generalization", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double Generalization { get { return _generalization; } set { _generalization = value; } }

    /// <summary>
    /// Unlike _projection, this field needs an initializer. Its default is eCD_CIEDE2000 (2),
    /// whereas default(eColorDifference) would be eCD_CIE76 (0).
    /// </summary>
    private attributeOptions.eColorDifference _colorDifference = attributeOptions.eColorDifference.eCD_CIEDE2000;
    [global::System.ComponentModel.DefaultValue(attributeOptions.eColorDifference.eCD_CIEDE2000)]
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"colorDifference", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public attributeOptions.eColorDifference ColorDifference { get { return _colorDifference; } set { _colorDifference = value; } }

    /// <summary>
    /// Like the other doubles here, the three colour factors default to 0.0 and are not written
    /// when they hold that value.
    /// </summary>
    private double _colorKL = new double();
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"colorKL", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(double))]
    public double ColorKL { get { return _colorKL; } set { _colorKL = value; } }

    private double _colorKC = new double();
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"colorKC", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(double))]
    public double ColorKC { get { return _colorKC; } set { _colorKC = value; } }

    private double _colorKH = new double();
    [global::System.ComponentModel.DefaultValue(default(double))]
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"colorKH", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double ColorKH { get { return _colorKH; } set { _colorKH = value; } }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      [global::ProtoBuf.ProtoContract(Name=@"eColorDifference")]
      public enum eColorDifference
      {
            
        [global::ProtoBuf.ProtoEnum(Name=@"eCD_CIE76")]
        eCD_CIE76 = 0,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eCD_CIE94")]
        eCD_CIE94 = 1,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eCD_CIEDE2000")]
        eCD_CIEDE2000 = 2,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eCD_CMC1984")]
        eCD_CMC1984 = 3
      }
      /// <summary>
      /// Zero is eP_GeographicWGS84, which is also the field default, so only the other three
      /// projections ever appear in a serialized stream.
      /// </summary>
      [global::ProtoBuf.ProtoContract(Name=@"eProjection")]
      public enum eProjection
      {
            
        [global::ProtoBuf.ProtoEnum(Name=@"eP_GeographicWGS84")]
        eP_GeographicWGS84 = 0,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eP_MercatorLowrance")]
        eP_MercatorLowrance = 1,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eP_MercatorWeb")]
        eP_MercatorWeb = 2,
            
        [global::ProtoBuf.ProtoEnum(Name=@"eP_MercatorWGS84")]
        eP_MercatorWGS84 = 3
      }

  }

  /// <summary>
  /// Groups a list of field mappings with an output file path; imcOptions holds these in its
  /// AttributeSettings list.
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"attributeSettings")]
  public sealed class attributeSettings : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// The list is readonly and has only a getter, so protobuf-net fills it by adding to the
    /// existing instance when reading. Callers change it by adding or clearing items rather than
    /// replacing it. Repeated fields have no DefaultValue: an empty list writes nothing and reads
    /// back empty.
    /// </summary>
    private readonly global::System.Collections.Generic.List<attributeFieldSetting> _afs = new global::System.Collections.Generic.List<attributeFieldSetting>();
    [global::ProtoBuf.ProtoMember(1, Name=@"afs", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<attributeFieldSetting> FieldSettings { get { return _afs; } }

    private string _outputFile = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"outputFile", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string OutputFile { get { return _outputFile; } set { _outputFile = value; } }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  [global::System.Serializable, ProtoContract(Name=@"baseMapSettings")]
  public sealed class baseMapSettings : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Each string is written as its own element of repeated field 1, in list order, and is read
    /// back in that same order.
    /// </summary>
    private readonly global::System.Collections.Generic.List<string> _sourceFiles = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(1, Name=@"sourceFiles", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> SourceFiles { get { return _sourceFiles; } }

    private string _workFolder = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"workFolder", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string WorkFolder { get { return _workFolder; } set { _workFolder = value; } }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Four doubles for the south, north, west and east bounds, each 0.0 by default. A zero bound is
  /// not written and reads back as 0.0, so an all-default extent encodes as an empty message.
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"extentOptions")]
  public sealed class extentOptions : global::ProtoBuf.IExtensible
  {

    private double _southExtent = new double();
    [global::System.ComponentModel.DefaultValue(default(double))]
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"southExtent", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public double SouthExtent { get { return _southExtent; } set { _southExtent = value; } }

    private double _northExtent = new double();
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"northExtent", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(double))]
    public double NorthExtent { get { return _northExtent; } set { _northExtent = value; } }

    private double _westExtent = new double();
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"westExtent", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(double))]
    public double WestExtent { get { return _westExtent; } set { _westExtent = value; } }

    private double _eastExtent = new double();
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"eastExtent", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(double))]
    public double EastExtent { get { return _eastExtent; } set { _eastExtent = value; } }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
  }

  /// <summary>
  /// Root of the options tree. ProcessingMode is an enum whose members parallel the list kinds,
  /// plus keyhole, and each repeated list holds messages for one kind. Nothing in this class ties
  /// the chosen mode to which lists are filled.
  /// </summary>
  [global::System.Serializable, ProtoContract(Name=@"imcOptions")]
  public sealed class imcOptions : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// ePM_Vector is 0, so the initializer and the enum default agree, and a vector-mode message
    /// omits field 1 entirely.
    /// </summary>
    private imcOptions.eProcessingMode _processingMode = imcOptions.eProcessingMode.ePM_Vector;
    [global::System.ComponentModel.DefaultValue(imcOptions.eProcessingMode.ePM_Vector)]
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"processingMode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public imcOptions.eProcessingMode ProcessingMode { get { return _processingMode; } set { _processingMode = value; } }

    /// <summary>
    /// Every collection in this class follows the same pattern: a readonly list with a getter only,
    /// appended to on read. Deserializing into an instance that already holds two vectorSettings
    /// and reading a stream with three gives five, not three.
    /// </summary>
    private readonly global::System.Collections.Generic.List<vectorSettings> _vs = new global::System.Collections.Generic.List<vectorSettings>();
    [global::ProtoBuf.ProtoMember(2, Name=@"vs", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<vectorSettings> VectorSettings { get { return _vs; } }

    private readonly global::System.Collections.Generic.List<rasterSettings> _rs = new global::System.Collections.Generic.List<rasterSettings>();
    [global::ProtoBuf.ProtoMember(3, Name=@"rs", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<rasterSettings> RasterSettings { get { return _rs; } }

    private readonly global::System.Collections.Generic.List<sonarSettings> _ss = new global::System.Collections.Generic.List<sonarSettings>();
    [global::ProtoBuf.ProtoMember(5, Name=@"ss", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<sonarSettings> SonarSettings { get { return _ss; } }

    private readonly global::System.Collections.Generic.List<attributeSettings> _as = new global::System.Collections.Generic.List<attributeSettings>();
    [global::ProtoBuf.ProtoMember(6, Name=@"as", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<attributeSettings> AttributeSettings { get { return _as; } }

    private readonly global::System.Collections.Generic.List<atlasOptions> _atlo = new global::System.Collections.Generic.List<atlasOptions>();
    [global::ProtoBuf.ProtoMember(7, Name=@"atlo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<atlasOptions> AtlasOptions { get { return _atlo; } }

    private readonly global::System.Collections.Generic.List<vectorOptions> _vo = new global::System.Collections.Generic.List<vectorOptions>();
    [global::ProtoBuf.ProtoMember(8, Name=@"vo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<vectorOptions> VectorOptions { get { return _vo; } }

    private readonly global::System.Collections.Generic.List<rasterOptions> _ro = new global::System.Collections.Generic.List<rasterOptions>();
    [global::ProtoBuf.ProtoMember(9, Name=@"ro", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<rasterOptions> RasterOptions { get { return _ro; } }

    private readonly global::System.Collections.Generic.List<sonarOptions> _so = new global::System.Collections.Generic.List<sonarOptions>();
    [global::ProtoBuf.ProtoMember(10, Name=@"so", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<sonarOptions> SonarOptions { get { return _so; } }

    /// <summary>
    /// A repeated string field with one entry per acknowledgement; an empty list adds nothing to
    /// the output.
    /// </summary>
    private readonly global::System.Collections.Generic.List<string> _acknowledgements = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(11, Name=@"acknowledgements", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> Acknowledgements { get { return _acknowledgements; } }

    private readonly global::System.Collections.Generic.List<attributeOptions> _atto = new global::System.Collections.Generic.List<attributeOptions>();
    [global::ProtoBuf.ProtoMember(12, Name=@"atto", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<attributeOptions> AttributeOptions { get { return _atto; } }

    private readonly global::System.Collections.Generic.List<extentOptions> _eo = new global::System.Collections.Generic.List<extentOptions>();
    [global::ProtoBuf.ProtoMember(13, Name=@"eo", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<extentOptions> ExtentOptions { get { return _eo; } }

    private readonly global::System.Collections.Generic.List<baseMapSettings> _bms = new global::System.Collections.Generic.List<baseMapSettings>();
    [global::ProtoBuf.ProtoMember(14, Name=@"bms", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<baseMapSettings> BaseMapSettings { get { return _bms; } }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      /// <summary>
      /// The wire values run from 0 to 5, and 0 (ePM_Vector) is the value a message gets when field
      /// 1 is absent.
      /// </summary>
      [global::ProtoBuf.ProtoContract(Name=@"eProcessingMode")]
      public enum eProcessingMode
      {
            
        [global::ProtoBuf.ProtoEnum(Name=@"ePM_Vector")]
        ePM_Vector = 0,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ePM_Raster")]
        ePM_Raster = 1,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ePM_Keyhole")]
        ePM_Keyhole = 2,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ePM_Sonar")]
        ePM_Sonar = 3,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ePM_Attribute")]
        ePM_Attribute = 4,
            
        [global::ProtoBuf.ProtoEnum(Name=@"ePM_BaseMap")]
        ePM_BaseMap = 5
      }

  }
}

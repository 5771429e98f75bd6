/*
 * Lists the source files, work folder and resolution bounds for a raster conversion as a
 * protobuf-net message, with unknown fields kept in the extension object for round trips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
#pragma warning disable CS1591, CS0612, CS3021

namespace LorroZo.FileHandling.IMC.Protobuf
{
  [ProtoContract(Name = "rasterSettings")]
  [Serializable]
  public sealed class rasterSettings : IExtensible
  {
    /// <summary>
    /// The list is created once and exposed without a setter, so protobuf-net adds each repeated
    /// sourceFiles entry to this same instance when reading. An empty list writes nothing.
    /// </summary>
    private readonly List<string> _sourceFiles = new List<string>();
    private string _workFolder = string.Empty;
    private float _minResolution;
    private float _maxResolution;
    private IExtension extensionObject;

    [ProtoMember(1, Name = "sourceFiles", DataFormat = DataFormat.Default)]
    public List<string> SourceFiles
    {
      get { return this._sourceFiles; }
    }

    [DefaultValue("")]
    [ProtoMember(2, IsRequired = false, Name = "workFolder", DataFormat = DataFormat.Default)]
    public string WorkFolder
    {
      get { return this._workFolder; }
      set { this._workFolder = value; }
    }

    /// <summary>
    /// FixedSize writes the float as four fixed bytes rather than a varint. A value of 0 equals the
    /// DefaultValue and is left out of the output.
    /// </summary>
    [DefaultValue(0.0f)]
    [ProtoMember(3, IsRequired = false, Name = "minResolution", DataFormat = DataFormat.FixedSize)]
    public float MinResolution
    {
      get { return this._minResolution; }
      set { this._minResolution = value; }
    }

    [ProtoMember(4, IsRequired = false, Name = "maxResolution", DataFormat = DataFormat.FixedSize)]
    [DefaultValue(0.0f)]
    public float MaxResolution
    {
      get { return this._maxResolution; }
      set { this._maxResolution = value; }
    }

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
  }
}

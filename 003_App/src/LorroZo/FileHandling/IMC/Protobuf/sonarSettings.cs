/*
 * Names the sonar source files and the output file as a protobuf-net message. SourceFiles is a
 * getter-only list that deserialization fills in place, and an empty OutputFile matches its
 * DefaultValue and is not written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
#pragma warning disable CS1591, CS0612, CS3021

namespace LorroZo.FileHandling.IMC.Protobuf
{
  [ProtoContract(Name = "sonarSettings")]
  [Serializable]
  public sealed class sonarSettings : IExtensible
  {
    private readonly List<string> _sourceFiles = new List<string>();
    private string _outputFile = string.Empty;
    private IExtension extensionObject;

    [ProtoMember(1, Name = "sourceFiles", DataFormat = DataFormat.Default)]
    public List<string> SourceFiles
    {
      get { return this._sourceFiles; }
    }

    [DefaultValue("")]
    [ProtoMember(2, IsRequired = false, Name = "outputFile", DataFormat = DataFormat.Default)]
    public string OutputFile
    {
      get { return this._outputFile; }
      set { this._outputFile = value; }
    }

    /// <summary>
    /// Lets protobuf-net keep fields it does not recognize, allocating the store only when
    /// createIfMissing is true.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
  }
}

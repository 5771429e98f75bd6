/*
 * Packs the vector source file list and a work folder into a protobuf-net message. The list is
 * read-only and filled in place when reading, and an empty WorkFolder matches its DefaultValue, so
 * it is not written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
#pragma warning disable CS1591, CS0612, CS3021

namespace LorroZo.FileHandling.IMC.Protobuf
{
  [ProtoContract(Name = "vectorSettings")]
  [Serializable]
  public sealed class vectorSettings : IExtensible
  {
    private readonly List<string> _sourceFiles = new List<string>();
    private string _workFolder = string.Empty;
    private IExtension extensionObject;

    [ProtoMember(1, Name = "sourceFiles", DataFormat = DataFormat.Default)]
    public List<string> SourceFiles
    {
      get { return this._sourceFiles; }
    }

    [ProtoMember(2, IsRequired = false, Name = "workFolder", DataFormat = DataFormat.Default)]
    [DefaultValue("")]
    public string WorkFolder
    {
      get { return this._workFolder; }
      set { this._workFolder = value; }
    }

    /// <summary>
    /// Returns the store of unrecognized fields, creating it through the ref only when asked.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
  }
}

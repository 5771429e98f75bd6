/*
 * Holds processing options as a protocol buffer message serialized through protobuf-net. Each
 * scalar lives in a private field whose initializer matches the DefaultValue attribute on its
 * property. The five string lists are exposed read-only, so the serializer fills them in place.
 * The four nested enums fix the numbers each option takes on the wire. Fields read from a stream
 * that no member maps to are kept in an extension object, so they can be written back out.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace imc
{
    /// <summary>
    /// Serializable also allows runtime serialization alongside the protobuf contract, whose Name
    /// is the message name used in a schema.
    /// </summary>
    [Serializable]
    [ProtoContract(Name = @"imc_options")]
    public sealed class imc_options : IExtensible
    {
        /// <summary>
        /// Each initializer below must equal the DefaultValue on its property. protobuf-net skips
        /// writing a value equal to that default, and when a message lacks the field, the
        /// initializer is what remains after reading. For example, with both set to eAV_12, a
        /// version of eAV_12 is not written and still reads back as eAV_12.
        /// </summary>
        private eAtlasVersion _atlasVersion = eAtlasVersion.eAV_12;
        private string _atlasDescription = "";
        private bool _autoCreateXml = false;
        /// <summary>
        /// The list fields are readonly and never null; deserializing adds items to the existing
        /// list, so reading into an instance that already holds entries appends to them.
        /// </summary>
        private readonly List<string> _acknowledgements = new List<string>();
        private bool _lowranceProjection = false;
        private bool _mapWrapper = false;
        private eProcessingMode _processingMode = eProcessingMode.ePM_Vector;
        private eCustomMapType _rasterMapType = eCustomMapType.eCMT_ShadedReliefRaster;
        private float _rasterMinResolution = 0.0f;
        private float _rasterMaxResolution = 0.0f;
        private bool _rasterFilterOutput = false;

        private string _rasterFilterShapefile = "";
        private readonly List<string> _rasterSourceFolders = new List<string>();
        private eRasterCaching _rasterCaching = eRasterCaching.eRC_Unused;
        private bool _restrictedUse = false;
        private bool _restrictedUseStore = false;
        private bool _projectBasedNaming = false;
        /// <summary>
        /// Has no initializer, so it starts as false, which matches the DefaultValue(false) on
        /// SkipOsmOceans.
        /// </summary>
        private bool _skipOsmOceans;
        private string _sonarOutputFile = "";
        private bool _sonarOutputMeters = false;
        private bool _sonarOutputPointZ = false;

        private readonly List<string> _sonarSourceFiles = new List<string>();
        private string _workFolder = "";
        private readonly List<string> _vectorSourceFiles = new List<string>();
        private readonly List<string> _keyholeSourceFiles = new List<string>();

        /// <summary>
        /// Parameterless constructor that the serializer uses to create an instance before filling
        /// its members.
        /// </summary>
        public imc_options()
        {
        }

        /// <summary>
        /// TwosComplement writes the enum as a varint of its numeric value, so renumbering an enum
        /// member changes the meaning of data already stored.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = @"processingMode", DataFormat = DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValueAttribute(eProcessingMode.ePM_Vector)]
        public eProcessingMode ProcessingMode
        {
            get => _processingMode;
            set => _processingMode = value;
        }

        /// <summary>
        /// FixedSize stores the float as four bytes; 0 is both the default and the initial value,
        /// so an unset resolution is never written.
        /// </summary>
        [ProtoMember(5, IsRequired = false, Name = @"rasterMinResolution", DataFormat = DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValueAttribute(0f)]
        public float RasterMinResolution
        {
            get => _rasterMinResolution;
            set => _rasterMinResolution = value;
        }

        [ProtoMember(6, IsRequired = false, Name = @"rasterMaxResolution", DataFormat = DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValueAttribute(0f)]
        public float RasterMaxResolution
        {
            get => _rasterMaxResolution;
            set => _rasterMaxResolution = value;
        }

        /// <summary>
        /// The empty string is the default, so a null or empty work folder is not written and reads
        /// back as the empty string.
        /// </summary>
        [ProtoMember(7, IsRequired = false, Name = @"workFolder", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string WorkFolder
        {
            get => _workFolder;
            set => _workFolder = value;
        }

        [ProtoMember(8, IsRequired = false, Name = @"rasterFilterShapefile", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string RasterFilterShapefile
        {
            get => _rasterFilterShapefile;
            set => _rasterFilterShapefile = value;
        }

        /// <summary>
        /// Bools are written as a varint 0 or 1; with DefaultValue(false), only true is actually
        /// written.
        /// </summary>
        [ProtoMember(10, IsRequired = false, Name = @"autoCreateXml", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool AutoCreateXml
        {
            get => _autoCreateXml;
            set => _autoCreateXml = value;
        }

        [ProtoMember(11, IsRequired = false, Name = @"restrictedUse", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool RestrictedUse
        {
            get => _restrictedUse;
            set => _restrictedUse = value;
        }

        [ProtoMember(12, IsRequired = false, Name = @"restrictedUseStore", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool RestrictedUseStore
        {
            get => _restrictedUseStore;
            set => _restrictedUseStore = value;
        }

        /// <summary>
        /// The atlas version defaults to eAV_12 rather than the lowest member, and only the four
        /// listed numbers have names.
        /// </summary>
        [ProtoMember(13, IsRequired = false, Name = @"atlasVersion", DataFormat = DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValueAttribute(eAtlasVersion.eAV_12)]
        public eAtlasVersion AtlasVersion
        {
            get => _atlasVersion;
            set => _atlasVersion = value;
        }

        [ProtoMember(14, IsRequired = false, Name = @"projectBasedNaming", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool ProjectBasedNaming
        {
            get => _projectBasedNaming;
            set => _projectBasedNaming = value;
        }

        [ProtoMember(15, IsRequired = false, Name = @"mapWrapper", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool MapWrapper
        {
            get => _mapWrapper;
            set => _mapWrapper = value;
        }

        [ProtoMember(16, IsRequired = false, Name = @"lowranceProjection", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool LowranceProjection
        {
            get => _lowranceProjection;
            set => _lowranceProjection = value;
        }

        [ProtoMember(17, IsRequired = false, Name = @"rasterFilterOutput", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool RasterFilterOutput
        {
            get => _rasterFilterOutput;
            set => _rasterFilterOutput = value;
        }

        /// <summary>
        /// The default, eRC_Unused, is member zero, so a caching setting is written only when
        /// another member is chosen.
        /// </summary>
        [ProtoMember(18, IsRequired = false, Name = @"rasterCaching", DataFormat = DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValueAttribute(eRasterCaching.eRC_Unused)]
        public eRasterCaching RasterCaching
        {
            get => _rasterCaching;
            set => _rasterCaching = value;
        }

        /// <summary>
        /// The default here is eCMT_ShadedReliefRaster (1), not the zero member, so a raster type
        /// of eCMT_Unknown1 is still written out.
        /// </summary>
        [ProtoMember(19, IsRequired = false, Name = @"rasterMapType", DataFormat = DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValueAttribute(eCustomMapType.eCMT_ShadedReliefRaster)]
        public eCustomMapType RasterMapType
        {
            get => _rasterMapType;
            set => _rasterMapType = value;
        }

        [ProtoMember(20, IsRequired = false, Name = @"atlasDescription", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string AtlasDescription
        {
            get => _atlasDescription;
            set => _atlasDescription = value;
        }

        [ProtoMember(21, IsRequired = false, Name = @"skipOsmOceans", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool SkipOsmOceans
        {
            get => _skipOsmOceans;
            set => _skipOsmOceans = value;
        }

        [ProtoMember(23, IsRequired = false, Name = @"sonarOutputFile", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string SonarOutputFile
        {
            get => _sonarOutputFile;
            set => _sonarOutputFile = value;
        }

        [ProtoMember(24, IsRequired = false, Name = @"sonarOutputMeters", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool SonarOutputMeters
        {
            get => _sonarOutputMeters;
            set => _sonarOutputMeters = value;
        }

        [ProtoMember(25, IsRequired = false, Name = @"sonarOutputPointZ", DataFormat = DataFormat.Default)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool SonarOutputPointZ
        {
            get => _sonarOutputPointZ;
            set => _sonarOutputPointZ = value;
        }


        /// <summary>
        /// Getter-only list member: the serializer reads the list through the property and adds to
        /// it, and each string is written as its own entry under the field number.
        /// </summary>
        [ProtoMember(29, Name = @"vectorSourceFiles", DataFormat = DataFormat.Default)]
        public List<string> VectorSourceFiles => _vectorSourceFiles;

        [ProtoMember(30, Name = @"rasterSourceFolders", DataFormat = DataFormat.Default)]
        public List<string> RasterSourceFolders => _rasterSourceFolders;

        [ProtoMember(31, Name = @"keyholeSourceFiles", DataFormat = DataFormat.Default)]
        public List<string> KeyholeSourceFiles => _keyholeSourceFiles;

        [ProtoMember(32, Name = @"sonarSourceFiles", DataFormat = DataFormat.Default)]
        public List<string> SonarSourceFiles => _sonarSourceFiles;

        /// <summary>
        /// Like the other lists, it has no setter, so callers change acknowledgements by editing
        /// the returned list.
        /// </summary>
        [ProtoMember(33, Name = @"acknowledgements", DataFormat = DataFormat.Default)]
        public List<string> Acknowledgements => _acknowledgements;

        /// <summary>
        /// Created lazily by GetExtensionObject; it holds the fields from the stream that no member
        /// of this class maps to.
        /// </summary>
        private IExtension extensionObject;

        /// <summary>
        /// Explicit interface method that protobuf-net calls; with createIfMissing false, it
        /// returns the field as it stands, which may be null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        /// <summary>
        /// Values are sparse (6, 7, 10, 12), so a cast from an arbitrary integer can give a value
        /// that no member names.
        /// </summary>
        [ProtoContract(Name = @"eAtlasVersion")]
        public enum eAtlasVersion
        {
            [ProtoEnum(Name = @"eAV_6")]
            eAV_6 = 6,
            [ProtoEnum(Name = @"eAV_7")]
            eAV_7 = 7,
            [ProtoEnum(Name = @"eAV_10")]
            eAV_10 = 10,
            [ProtoEnum(Name = @"eAV_12")]
            eAV_12 = 12
        }

        /// <summary>
        /// Numbers are the wire values; the members named Unknown sit at 0, 2 and 3, among the
        /// named raster types.
        /// </summary>
        [ProtoContract(Name = @"eCustomMapType")]
        public enum eCustomMapType
        {
            [ProtoEnum(Name = @"eCMT_Unknown1")]
            eCMT_Unknown1 = 0,
            [ProtoEnum(Name = @"eCMT_ShadedReliefRaster")]
            eCMT_ShadedReliefRaster = 1,
            [ProtoEnum(Name = @"eCMT_Unknown2")]
            eCMT_Unknown2 = 2,
            [ProtoEnum(Name = @"eCMT_Unknown3")]
            eCMT_Unknown3 = 3,
            [ProtoEnum(Name = @"eCMT_TopographicRaster")]
            eCMT_TopographicRaster = 4,
            [ProtoEnum(Name = @"eCMT_SatelliteRaster")]
            eCMT_SatelliteRaster = 5,
            [ProtoEnum(Name = @"eCMT_RNCRaster")]
            eCMT_RNCRaster = 6
        }

        /// <summary>
        /// ePM_Vector is zero and is also the default of ProcessingMode, so a vector mode is never
        /// written.
        /// </summary>
        [ProtoContract(Name = @"eProcessingMode")]
        public enum eProcessingMode
        {
            [ProtoEnum(Name = @"ePM_Vector")]
            ePM_Vector = 0,
            [ProtoEnum(Name = @"ePM_Raster")]
            ePM_Raster = 1,
            [ProtoEnum(Name = @"ePM_Keyhole")]
            ePM_Keyhole = 2,
            [ProtoEnum(Name = @"ePM_Sonar")]
            ePM_Sonar = 3
        }

        /// <summary>
        /// Members are numbered 0 through 6, and eRC_Unused, at 0, is the default of RasterCaching.
        /// </summary>
        [ProtoContract(Name = @"eRasterCaching")]
        public enum eRasterCaching
        {
            [ProtoEnum(Name = @"eRC_Unused")]
            eRC_Unused = 0,
            [ProtoEnum(Name = @"eRC_10M")]
            eRC_10M = 1,
            [ProtoEnum(Name = @"eRC_50M")]
            eRC_50M = 2,
            [ProtoEnum(Name = @"eRC_100M")]
            eRC_100M = 3,
            [ProtoEnum(Name = @"eRC_200M")]
            eRC_200M = 4,
            [ProtoEnum(Name = @"eRC_500M")]
            eRC_500M = 5,
            [ProtoEnum(Name = @"eRC_Unlimited")]
            eRC_Unlimited = 6
        }
    }
}

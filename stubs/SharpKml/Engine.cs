// Stands in for SharpKml's Engine classes (the library is not served by any package registry):
// KmlFile, KmzFile (a zip archive holding a KML file and its images) and Flatten.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public sealed class KmlFile
    {
        public Element Root { get; private set; }

        public static KmlFile Load(Stream input)
        {
            return new KmlFile { Root = Element.FromXml(XDocument.Load(input).Root) };
        }

        public static KmlFile Create(Element root, bool duplicates)
        {
            return new KmlFile { Root = root };
        }

        public void Save(Stream output)
        {
            new XDocument(((Kml)Root).ToXml()).Save(output);
        }
    }

    public sealed class KmzFile
    {
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        /// <summary>
        /// Reads every entry of the archive, so the stream may be closed afterwards.
        /// </summary>
        public static KmzFile Open(Stream input)
        {
            var kmz = new KmzFile();
            using (var archive = new ZipArchive(input, ZipArchiveMode.Read, true))
                foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e.Name.Length > 0))
                    using (var stream = entry.Open())
                    using (var copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        kmz.files[entry.FullName.Replace('\\', '/')] = copy.ToArray();
                    }
            return kmz;
        }

        /// <summary>
        /// The first .kml entry, as the KMZ convention has it; null when there is none.
        /// </summary>
        public KmlFile GetDefaultKmlFile()
        {
            string name = files.Keys.FirstOrDefault(k => k.EndsWith(".kml", System.StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return null;
            using (var stream = new MemoryStream(files[name]))
                return KmlFile.Load(stream);
        }

        /// <summary>
        /// The bytes of the entry at the path, or null when the archive has no such entry.
        /// </summary>
        public byte[] ReadFile(string path)
        {
            files.TryGetValue(path.Replace('\\', '/'), out byte[] data);
            return data;
        }
    }

    public static class ElementExtensions
    {
        /// <summary>
        /// The element and all elements below it, parents before their children.
        /// </summary>
        public static IEnumerable<Element> Flatten(this Element element)
        {
            yield return element;
            foreach (Element child in element.Children)
                foreach (Element descendant in child.Flatten())
                    yield return descendant;
        }
    }
}

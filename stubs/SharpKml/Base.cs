// Stands in for SharpKml's Base.Parser (the library is not served by any package registry): reads
// KML text into the element tree.
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Base
{
    public sealed class Parser
    {
        public Element Root { get; private set; }

        /// <summary>
        /// Element names are matched without their namespace either way, so ignoreNamespaces
        /// changes nothing here.
        /// </summary>
        public void ParseString(string xml, bool ignoreNamespaces)
        {
            Root = Element.FromXml(XDocument.Parse(xml).Root);
        }
    }
}

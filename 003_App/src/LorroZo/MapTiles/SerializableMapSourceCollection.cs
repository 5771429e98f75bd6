/*
 * Serializable list of saved map source descriptions. The getter creates an empty list whenever
 * the backing field is null, so MapSources never returns null, even after null is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo.MapTiles
{
    [Serializable]
    public class SerializableMapSourceCollection
    {

        private List<SerializableMapSource> _mapSources;

        public SerializableMapSourceCollection()
        {

        }

        /// <summary>
        /// Collection of service details
        /// </summary>
        [XmlArrayItem(typeof(SerializableMapSource))]
        public List<SerializableMapSource> MapSources
        {
            get { return _mapSources ?? (_mapSources = new List<SerializableMapSource>()); }
            set { _mapSources = value; }
        }
    }
}

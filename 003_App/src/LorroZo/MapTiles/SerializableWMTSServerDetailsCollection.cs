/*
 * Serializable list of server name and URL entries. The getter builds an empty list whenever the
 * backing field is null, so readers never get null, and a null that was set is replaced on the
 * next read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo.MapTiles
{
    [Serializable]
    public class SerializableWMTSServerDetailsCollection
    {
        private List<SerializableWMTSServerDetails> _mapSources;

        public SerializableWMTSServerDetailsCollection()
        {

        }

        /// <summary>
        /// Collection of service details
        /// </summary>
        [XmlArrayItem(typeof(SerializableWMTSServerDetails))]
        public List<SerializableWMTSServerDetails> MapSources
        {
            get { return _mapSources ?? (_mapSources = new List<SerializableWMTSServerDetails>()); }
            set { _mapSources = value; }
        }
    }
}

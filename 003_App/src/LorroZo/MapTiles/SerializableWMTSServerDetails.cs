/*
 * A display name paired with a server URL, as a plain serializable pair of strings.
 */
using System;

namespace LorroZo.MapTiles
{
    [Serializable]
    public class SerializableWMTSServerDetails
    {

        public SerializableWMTSServerDetails()
        {
        }

        public string FriendlyName { get; set; }

        public string Url { get; set; }
    }
}

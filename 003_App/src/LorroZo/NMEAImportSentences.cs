/*
 * Serializable holder for two lists of NMEA sentence identifiers, one for position and one for
 * depth, plus a boolean flag.
 */
using System;
using NMEA;

namespace LorroZo
{
    [Serializable]
    public class NMEAImportSentences
    {
        public NMEAImportSentences()
        {
        }

        public System.Collections.Generic.List<SentenceIdentifiers> PositionSentences { get; set; }

        public System.Collections.Generic.List<SentenceIdentifiers> DepthSentences { get; set; }

        public bool SentencesSet { get; set; }
    }
}

/*
 * Describes a serial port setup: name, baud rate, latency in milliseconds and a list of NMEA
 * sentence identifiers with a flag beside it.
 */
using NMEA;
using System.Collections.Generic;

namespace LorroZo
{
    [System.Serializable]
    public class SerialPortInfo
    {
        #region Constructors

        public SerialPortInfo() { }

        #endregion Constructors

        #region Public Properties

        public string Name { get; set; }

        public int BaudRate { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays null until it is assigned.
        /// </summary>
        public List<SentenceIdentifiers> Sentences { get; set; }

        public bool SentencesSet { get; set; }

        public int LatencyMS { get; set; }

        #endregion Public Properties
    }
}

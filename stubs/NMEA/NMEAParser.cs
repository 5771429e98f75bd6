// Stands in for the NMEA library's parser (the library is not served by any package registry):
// Parse checks a sentence's form and checksum and gives an NMEAStandartSentence for a talker
// sentence ("$GPGGA,...*hh"); anything else throws.
using System;
using System.Globalization;

namespace NMEA
{
    public class NMEAStandartSentence
    {
    }

    public static class NMEAParser
    {
        public static object Parse(string source)
        {
            int star = source.LastIndexOf('*');
            int comma = source.IndexOf(',');
            if (!source.StartsWith("$") || star < 0 || comma != 6 || source[1] == 'P')
                throw new FormatException("not a talker sentence: " + source);
            byte sum = 0;
            for (int i = 1; i < star; i++)
                sum ^= (byte)source[i];
            if (!byte.TryParse(source.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte given) || given != sum)
                throw new FormatException("checksum does not match: " + source);
            return new NMEAStandartSentence();
        }
    }
}

/*
 * Builds the values a sonar info box shows for one sounder data set: channel name, image key,
 * frequency label, ping count and ping rate. Everything is worked out once in the constructor from
 * the data set's points and then only formatted by the getters.
 */
using System;
using System.Linq;
using LorroZo.Core;

namespace Views
{
    public sealed class SonarInfoBox : ViewModelBase2
    {
        private readonly int _pingCount;
        private readonly float _pingRate;
        private readonly eSonarChannel _channel;
        private readonly string _frequencyString;
        private readonly string _infoString;

        public SonarInfoBox(SounderDataSet info)
        {
            _channel = info.Channel;
            // The ping count is the sum of RecordCount over all points, and it is zero when there
            // are none.
            var packets = info.GetPoints().Sum(x => x.RecordCount);
            _pingCount = packets;
            // With no points, the ping rate stays 0 and Frequency stays null.
            if (info.GetPoints().Count > 0)
            {
                // The span runs from the first point's StartTime to the last point's EndTime, so
                // the points are taken to be in time order.
                var span = info.GetPoints()[info.GetPoints().Count - 1].EndTime -
                           info.GetPoints()[0].StartTime;
                // The span is divided by 1000 to give seconds; for example, 600 records over a
                // span of 30000 gives 20.0 /sec.
                _pingRate = packets / (span / 1000f);
                _frequencyString = MakeFrequencyString(info.Frequency);
            }
        }

        public string Channel
        {
            get
            {
                // Any channel not listed here throws, whereas SonarImage returns an empty string
                // for it.
                switch (_channel)
                {
                    case eSonarChannel.SingleBeam:
                        return @"Single Beam";
                    case eSonarChannel.Sidescan:
                        return @"SideScan";
                    case eSonarChannel.Forward:
                        return @"Forward";
                    case eSonarChannel.PolarP:
                        return @"Polar P";
                    case eSonarChannel.PolarS:
                        return @"Polar S";
                    case eSonarChannel.PolarPup:
                        return @"Polar Pup";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string SonarImage
        {
            get
            {
                // Several channels share one image key, so only three keys are possible.
                switch (_channel)
                {
                    case eSonarChannel.PolarP:
                    case eSonarChannel.PolarPup:
                        return @"Polar";
                    case eSonarChannel.SingleBeam:
                    case eSonarChannel.Sidescan:
                    case eSonarChannel.Forward:
                        return @"SingleBeam";
                    case eSonarChannel.PolarS:
                        return @"PolarS";
                    default:
                        return string.Empty;
                }
            }
        }

        private string MakeFrequencyString(int freq)
        {
            // Values above 1000 use integer division, so 1500 gives "1 MHz"; exactly 1000 falls
            // through to the switch and gives an empty string.
            if (freq > 1000)
                return $"{freq / 1000} MHz";
            // Codes 1 to 10 map to fixed labels, 0 gives "None", and any other value gives an
            // empty string.
            switch (freq)
            {
                case 1:
                    return @"700 KHz";
                case 2:
                    return @"500 kHz";
                case 3:
                    return @"300 kHz";
                case 4:
                    return @"150 kHz";
                case 5:
                    return @"120 kHz";
                case 6:
                    return @"90 kHz";
                case 7:
                    return @"72 kHz";
                case 8:
                    return @"50 kHz";
                case 9:
                    return @"34 kHz";
                case 10:
                    return @"26 kHz";
                case 0:
                    return @"None";
                default:
                    return string.Empty;
            }
        }

        public string Frequency => _frequencyString;

        public string PingCount => _pingCount.ToString();

        /// <summary>
        /// The rate is shown with one decimal place.
        /// </summary>
        public string PingRate => $"{_pingRate:0.0} /sec";

        public string InfoString => _infoString;
    }
}

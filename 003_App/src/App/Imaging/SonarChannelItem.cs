/*
 * Describes one sonar channel entry with its channel, display name, background brush and optional
 * chart view model. Visibility changes are routed through the channel catalog passed to the
 * constructor. A change is applied and announced only when the catalog's SingleChannelMode returns
 * true for this channel. Available reports whether a chart view model was attached.
 */
using LorroZo.Core;
using System.Windows.Media;
using System;

namespace App.Imaging
{
    public class SonarChannelItem : ChannelItemBase
    {
        private Brush _background = Brushes.LightGray;
        private readonly ChannelCatalog _SonarViewer;
        protected bool isVisible;
        public SonarChannelItem(eSonarChannel ch, ChannelCatalog sonarViewer, ChartViewModel channelViewModel = null)
        {
            Channel = ch;
            this.ChannelViewModel = channelViewModel;
            // Items start visible whatever mode the catalog is in.
            isVisible = true;
            this._SonarViewer = sonarViewer;
        }

        public Brush Background
        {
            get => _background;
            set
            {
                _background = value;
                OnPropertyChanged(nameof(Background));
            }
        }

        public eSonarChannel Channel { get; private set; } = eSonarChannel.PortLow;

        public string ChannelName
        {
            get
            {
                // Chirp, LinearLongRange and LongRangeMarks share the label Chirp; any channel not
                // listed gets an empty string.
                switch (Channel)
                {
                    case eSonarChannel.PortLow:
                        return "Port Low";
                    case eSonarChannel.StarboardLow:
                        return "Star Low";
                    case eSonarChannel.LongRange:
                        return "Long Range";
                    case eSonarChannel.Chirp:
                    case eSonarChannel.LinearLongRange:
                    case eSonarChannel.LongRangeMarks:
                        return "Chirp";
                    default:
                        return string.Empty;
                }
            }
        }

        public ChartViewModel ChannelViewModel { get; set; }

        public bool Visible
        {
            get => isVisible;
            set
            {
                // When this returns false, the assignment is ignored and no change notification is
                // raised.
                if (this._SonarViewer.SingleChannelMode(Channel))
                {
                    isVisible = value;
                    OnPropertyChanged(nameof(Visible));

                }
            }
        }
        public bool Available => ChannelViewModel != null;
    }
}

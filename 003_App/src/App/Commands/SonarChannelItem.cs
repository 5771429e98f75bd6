/*
 * Wraps one sonar channel for display, holding its channel id, an optional channel view model, a
 * background brush and a visibility flag, and mapping the channel to a fixed frequency label.
 * Visibility changes go through the ChannelFilter passed in. If that filter reports no view model
 * for the channel, the set is dropped without any change notification.
 */
using LorroZo.Core;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace App.Commands
{
    public class SonarChannelItem : ViewModelBase
    {
        private readonly ChannelFilter _vm;
        protected bool isVisible;
        private eSonarChannel _channel;
        private ChannelViewModel _channelViewModel;
        private Brush _background = Brushes.LightGray;

        /// <summary>
        /// channelViewModel may be null, which makes Available false; the initial visible value is
        /// stored directly, bypassing the filter check in Visible.
        /// </summary>
        public SonarChannelItem(eSonarChannel channel, ChannelFilter vm, ChannelViewModel channelViewModel = null, bool visible = true)
        {
            Channel = channel;
            ChannelViewModel = channelViewModel;
            isVisible = visible;
            _vm = vm;
        }

        public Brush Background
        {
            get => _background;
            set { _background = value; OnPropertyChanged("Background"); }
        }
        public eSonarChannel Channel
        {
            get => _channel;
            private set => _channel = value;
        }

        public string ChannelName
        {
            get
            {
                // The three SSIAP channels share one "Side Scan" label; any other unlisted channel
                // gets an empty string.
                switch (Channel)
                {
                    case eSonarChannel.LowFrequency:
                        return "200 kHz";
                    case eSonarChannel.MediumFrequency:
                        return "420 kHz";
                    case eSonarChannel.HighFrequency:
                        return "800 kHz";
                    case eSonarChannel.SSIAP70:
                    case eSonarChannel.SSIAP38:
                    case eSonarChannel.SSIAP11:
                        return "Side Scan";
                    default:
                        return string.Empty;
                }
            }
        }

        public ChannelViewModel ChannelViewModel
        {
            get => _channelViewModel;
            set => _channelViewModel = value;
        }

        public bool Visible
        {
            get => isVisible;
            set
            {
                // Availability here is judged by the filter, not by this item's own
                // ChannelViewModel field.
                if (_vm.IsChannelViewModelAvailable(Channel))
                {
                    isVisible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        /// <summary>
        /// Computed on each read; assigning ChannelViewModel raises no PropertyChanged, so bound
        /// views are not told when this changes.
        /// </summary>
        public bool Available => ChannelViewModel != null;
    }
}

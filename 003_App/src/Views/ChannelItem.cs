/*
 * Wraps one sonar channel for display: a name chosen per channel, a background brush, a visibility
 * flag and an optional channel view model. Changes to Background and Visible raise property
 * notifications, and whether Visible may change at all is decided by the shared
 * ChannelDropHandler.
 */
using System.Windows.Media;
using LorroZo.Core;

namespace Views
{
    public class ChannelItem : ViewModelBase2
    {
        private readonly ChannelDropHandler _ChannelDropHandler;
        protected bool isVisible;
        /// <summary>
        /// Starts light gray, and the constructor raises no notification for it.
        /// </summary>
        private Brush _Background = Brushes.LightGray;

        public ChannelItem(eSonarChannel channel, ChannelDropHandler dropHandler,
            global::SonarChannelViewModel channelViewModel = null, bool visible = true)
        {
            Channel = channel;
            ChannelViewModel = channelViewModel;
            isVisible = visible;
            _ChannelDropHandler = dropHandler;
        }

        public Brush Background
        {
            get => _Background;
            set
            {
                _Background = value;
                // Raised on every set, even when the same brush is assigned again.
                OnPropertyChanged(StringTable.Lookup(303896937));
            }
        }

        public eSonarChannel Channel { get; private set; }

        public string ChannelName
        {
            get
            {
                // The three sidescan channels share one display name. Any channel without a case here
                // yields an empty string.
                switch (Channel)
                {
                    case eSonarChannel.Primary:
                        return StringTable.Lookup(303896958);

                    case eSonarChannel.Secondary:
                        return StringTable.Lookup(303896840);
                    case eSonarChannel.Downscan:
                        return StringTable.Lookup(303896856);
                    case eSonarChannel.SidescanBoth:
                    case eSonarChannel.SidescanPort:
                    case eSonarChannel.SidescanStarboard:
                        return StringTable.Lookup(303924002);
                }

                return string.Empty;
            }
        }

        public global::SonarChannelViewModel ChannelViewModel { get; set; }

        public bool Visible
        {
            get => isVisible;
            set
            {
                // The new value is taken only while the drop handler reports the channel visible
                // elsewhere; otherwise the assignment is dropped and no notification is raised.
                if (_ChannelDropHandler.IsChannelVisibleElsewhere(Channel))
                {
                    isVisible = value;
                    OnPropertyChanged(StringTable.Lookup(303954512));
                }
            }
        }

        /// <summary>
        /// True only when a SonarChannelViewModel was passed to the constructor or set later; the
        /// default argument of null makes it false.
        /// </summary>
        public bool Available => ChannelViewModel != null;
    }
}

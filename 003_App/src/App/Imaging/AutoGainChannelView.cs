/*
 * Presents the chirp sonar channel as a chart with a symmetric range and a distance-based gain
 * correction whose strength is held in AGInfluence. The influence is restored from the saved
 * channel state when one is given, and CreateStateSerializer writes it back. Any positive
 * influence switches gain-by-distance correction on, and zero or less switches it off. Range and
 * limit changes raise notifications for the bound range text and UpperLimitM.
 */
using LorroZo.Core;
using LorroZo.ViewModels.ViewModelStateSerializers;
namespace App.Imaging
{
    /// <summary>
    /// Sonar channel view with an adjustable range and automatic gain by distance.
    /// </summary>
    public sealed class AutoGainChannelView : ChartViewModel
    {        
        private float _AGInfluence = 0.8f;

        public AutoGainChannelView(ViewContext viewContext, DisplaySettings displaySettings, SonarViewerDisplayChannelStateSerializer channelState)
            : base(viewContext, eSonarChannel.Chirp, displaySettings, channelState)
        {
            // Uses the default influence of 0.8, so correction starts on; a restored value of zero
            // or less then turns it off through the setter.
            this.GainByDistCorrection = this.AGInfluence > 0;
            if (channelState != null)
            {
                AGInfluence = channelState.AGInfluence;
            }
        }

        public override SonarViewerDisplayChannelStateSerializer CreateStateSerializer(int index)
        {
            var state = base.CreateStateSerializer(index);
            if (state != null)
            {
                state.AGInfluence = AGInfluence;
            }
            return state;
        }

        public double MinRange
        { 
            get => MinVerticalDistance;
        }

        public double Range
        {
            get { return LowerLimit; }
            set
            {
                AutoFit = false;
                // Setting 30 gives LowerLimit 30 and UpperLimit -30.
                LowerLimit = value;
                UpperLimit = (-value);
                OnPropertyChanged("UpperLimitM");
            }
        }

        public float AGInfluence
        {
            get { return _AGInfluence; }
            set 
            {
                _AGInfluence = value;
                this.GainByDistCorrection = value > 0;
                OnPropertyChanged(nameof(AGInfluence)); 
            }
        }

        public string RangeString => $"{LowerLimit:F2} m";

        /// <summary>
        /// Zero until a channel processor exists; otherwise the rendered height times the
        /// processor's horizontal scale.
        /// </summary>
        public override double Width_ms => this.ChannelProcessor == null ? 0 : RenderSize.Height * ChannelProcessor.HorizontalScale;

        protected override void OnLimitChanged(double v)
        {
            base.OnLimitChanged(v);
            OnPropertyChanged("RangeString");
            OnPropertyChanged("UpperLimitM");
            
        }
    }
}

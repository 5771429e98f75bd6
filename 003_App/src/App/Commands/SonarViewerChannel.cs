/*
 * A sonar channel view model that adds an AGInfluence setting to the base channel's display state.
 * The setting starts at 0.8, and any value above zero turns on gain-by-distance correction. The
 * value is written into per-index state snapshots and saved per channel with the other display
 * settings. It is restored from the given state or, failing that, from the stored channel
 * settings. The class also exposes a range that is symmetric about zero and a width derived from
 * the view scale.
 */
using System.Windows;
using LorroZo.Core;
using LorroZo.ViewModels;
using LorroZo.ViewModels.ViewModelStateSerializers;
namespace App.Commands
{
	public sealed class SonarViewerChannel : ChannelViewModel
{
		private float agInfluence = 0.8f;
		public SonarViewerChannel(SonarScan scan, ChannelInfo channelInfo, SonarViewerDisplayChannelStateSerializer state)
			: base(scan, eSonarChannel.SSI, channelInfo, state)
		{
			// This keeps the correction flag in step with the 0.8 default, because the field is
			// initialized without going through the property setter.
			GainByDistCorrection = AGInfluence > 0f;
		}
		public override SonarViewerDisplayChannelStateSerializer GetStateAt(int index)
		{
			SonarViewerDisplayChannelStateSerializer state = base.GetStateAt(index);
			if (state != null)
			{
				// A null base state is returned unchanged.
				state.AGInfluence = AGInfluence;
			}
			return state;
		}
		protected override void SaveState()
		{
			// The Contrast value is stored in the serializer's Sensitivity field.
			AppSettingsService.SaveChannelState(new SonarViewerDisplayChannelStateSerializer
			{
				Brightness = Brightness,
				Sensitivity = Contrast,
				Palette = SelectedPalette.UniqueIdentifier,
				NoiseReduction = NoiseReduction,
				NoiseReductionPasses = NoiseReductionPasses,
				Sharpening = Sharpen,
				AGInfluence = AGInfluence
			}, base.Channel);
		}
		public override void RestoreState(SonarViewerDisplayChannelStateSerializer state)
		{
			// The base restore runs first. An explicit state wins; otherwise the stored state for
			// this channel supplies the value, and if neither exists the current value is kept.
			base.RestoreState(state);
			if (state != null)
			{
				AGInfluence = state.AGInfluence;
				return;
			}
			state = AppSettingsService.LoadChannelState(base.Channel);
			if (state != null)
			{
				AGInfluence = state.AGInfluence;
			}
		}
		public double MinRange
		{
			get
			{
				return ChannelViewModel.MinVerticalDistance;
			}
		}
		public double Range
		{
			get
			{
				return base.LowerLimit;
			}
			set
			{
				// Setting a range turns auto-fit off and makes the limits symmetric: 20 gives a
				// lower limit of 20 and an upper limit of -20.
				AutoFit = false;
				base.LowerLimit = value;
				base.UpperLimit = -value;
				NotifyPropertyChanged(StringTable.Get(-543062947));
			}
		}
		public float AGInfluence
		{
			get
			{
				return agInfluence;
			}
			set
			{
				agInfluence = value;
				// Zero or a negative value turns the correction off. For example, 0.5 enables it
				// and 0 disables it.
				GainByDistCorrection = value > 0f;
				NotifyPropertyChanged(StringTable.Get(-543062965));
			}
		}
		public string RangeString
		{
			get
			{
				return StringTable.Get(-543062983);
			}
		}
		public override double Width_ms
		{
			get
			{
				// Multiplies the render height by the horizontal scale. It reports 0 until a scale
				// exists.
				if (viewScale != null)
				{
					return RenderSize.Height * viewScale.HorizontalScale;
				}
				return 0.0;
			}
		}
		protected override void OnScaleChanged(double value)
		{
			// After the base scale handling, two dependent properties are notified; the second key
			// is the same one that the Range setter raises.
			base.OnScaleChanged(value);
			NotifyPropertyChanged(StringTable.Get(-543062995));
			NotifyPropertyChanged(StringTable.Get(-543062947));
		}
}

}

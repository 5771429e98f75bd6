using System;
using System.Windows;
using LorroZo.Core;
using LorroZo.ViewModels.ViewModelStateSerializers;

namespace Views
{
   public sealed class SonarChannelViewModel : global::SonarChannelViewModel
   {
      private float _AGInfluence = 0.8f;
      public SonarChannelViewModel(SounderDataSet dataSet, SonarViewerViewModel viewer, SonarViewerDisplayChannelStateSerializer state) : base(dataSet, eSonarChannel.SidescanBoth, viewer, state)
      {
         // Distance-based gain correction follows AGInfluence, which starts at 0.8, so a new
         // channel has it enabled.
         GainByDistCorrection = AGInfluence > 0f;
      }

      public override SonarViewerDisplayChannelStateSerializer GetSerializer(int index)
      {
         var result = base.GetSerializer(index);
         // A null result from the base is passed through unchanged, without AGInfluence.
         if (result != null)
            result.AGInfluence = AGInfluence;
         return result;
      }

      protected override void SaveDisplayState()
      {
         AppState.PutDisplayState(
            new SonarViewerDisplayChannelStateSerializer
            {
               Brightness = Brightness,
               Sensitivity = Contrast,
               Palette = SelectedPalette.UniqueIdentifier,
               NoiseReduction = NoiseReduction,
               NoiseReductionPasses = NoiseReductionPasses,
               Sharpening = Sharpen,
               AGInfluence = AGInfluence
            }, Channel);
      }

      public override void ApplyStateSerializer(SonarViewerDisplayChannelStateSerializer state)
      {
         base.ApplyStateSerializer(state);
         if (state != null)
         {
            AGInfluence = state.AGInfluence;
         }
         else
         {
            // With no state supplied, AGInfluence falls back to the stored display state for this
            // channel; if that is also null the current value stays.
            state = AppState.GetDisplayState(Channel);
            if (state != null)
               AGInfluence = state.AGInfluence;
         }
      }

      public double MinRange => global::SonarChannelViewModel.GetMinLimitGap();

      public double Range
      {
         get { return LowerLimit; }
         set
         {
            // Setting a range by hand turns off auto-fit so it is not recomputed over the user's
            // value.
            AutoFit = false;
            LowerLimit = value;
            // The limits are kept symmetric: a range of 50 gives a lower limit of 50 and an upper
            // limit of -50.
            UpperLimit = -value;
            OnPropertyChanged(ModelProps._lowerlimit);
         }
      }

      public float AGInfluence
      {
         get { return _AGInfluence; }
         set
         {
            _AGInfluence = value;
            // Any positive influence enables distance gain correction; zero or negative disables
            // it.
            GainByDistCorrection = value > 0;
            OnPropertyChanged(ModelProps._agInfluence);
         }
      }

      public String RangeString => StringTable.Lookup(303896897);

      public override double Width_ms
      {
         get
         {
            var renderSize = this.RenderSize;
            // Width is zero until a visual is attached.
            if (visual != null)
               return RenderSize.Height * visual.HorizontalScale;
            return 0;
         }
      }

      protected override void SetLowerLimitCore(double e)
      {
         base.SetLowerLimitCore(e);
         OnPropertyChanged(StringTable.Lookup(303896925));
         OnPropertyChanged(ModelProps._lowerlimit);
      }
   }
}

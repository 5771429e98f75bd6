namespace LorroZo.ViewModels
{
    using LorroZo.Models;

    /// <summary>
    /// The depth adjustment panel of a track document, made on first use for the track whose
    /// depths it adjusts.
    /// </summary>
    public sealed class DepthAdjusterViewModel : ViewModelBase2
    {
        readonly GPSDepthTrack _track;

        public DepthAdjusterViewModel(GPSDepthTrack track)
        {
            _track = track;
        }
    }
}

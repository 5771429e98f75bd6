namespace Views
{
    public sealed partial class BackgroundImageViewModel
    {
        /// <summary>
        /// How the image is being calibrated: not at all, by dragging it, or by control points.
        /// </summary>
        public enum CalibrationMode
        {
            None,
            Drag,
            Point
        }
    }
}

using System.Windows;

namespace Views
{
    /// <summary>
    /// The popup opened where a background image is clicked to calibrate it: the clicked pixel of
    /// the image and the latitude and longitude entered for it.
    /// </summary>
    public sealed class CalibrationPopup : ViewModelBase2
    {
        private readonly BackgroundImageViewModel owner;
        private readonly Point pixelPosition;
        private double latitude;
        private double longitude;
        private bool isOpen;

        public CalibrationPopup(BackgroundImageViewModel owner, Point pixelPosition)
        {
            this.owner = owner;
            this.pixelPosition = pixelPosition;
        }

        public double Latitude
        {
            get { return latitude; }
            set { latitude = value; OnPropertyChanged(); }
        }

        public double Longitude
        {
            get { return longitude; }
            set { longitude = value; OnPropertyChanged(); }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; OnPropertyChanged(); }
        }
    }
}

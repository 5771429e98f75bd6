using System.Windows;
using System.Windows.Input;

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
        private ICommand addPointCommand;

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

        /// <summary>
        /// Calibrates the image with the clicked pixel at the entered position (longitude as X)
        /// and closes the popup.
        /// </summary>
        public ICommand AddPointCommand
        {
            get
            {
                return addPointCommand ?? (addPointCommand = new RelayCommand(parameter =>
                {
                    owner.AddCalibrationPoint(new ControlPoint(pixelPosition, new Point(Longitude, Latitude)));
                    IsOpen = false;
                }));
            }
        }
    }
}

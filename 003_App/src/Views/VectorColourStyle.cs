/*
 * Keeps one BitmapVectorColour as the chosen colour and shows it two ways: as an IColourSource
 * through VectorColour, and as a nullable WPF Color through Colour. Both setters replace the
 * stored instance, then raise the vector-colour change and a "Colour" property change.
 */
using System.Windows.Media;

namespace Views
{
    public sealed class VectorColourStyle : ColourSelectorViewModel
    {
        private BitmapVectorColour _Colour;

        public VectorColourStyle(BitmapVectorColour colour)
        {
            _Colour = colour;
        }

        public override IColourSource VectorColour
        {
            get => _Colour;
            set
            {
                // Null clears through the Colour setter. A LowranceColourItem is wrapped by its
                // Colour. Any other source must already be a BitmapVectorColour, or the cast
                // throws InvalidCastException.
                if (value == null)
                    Colour = null;
                else if (value is LowranceColourItem c)
                    _Colour = new BitmapVectorColour(c.Colour);
                else
                    _Colour = (BitmapVectorColour)value;

                OnVectorColourChanged();
                OnPropertyChanged("Colour"); // Notify the change
            }
        }

        public Color? Colour
        {
            get => _Colour?.Colour;
            set
            {
                if (value == null)
                    _Colour = null;
                else
                    _Colour = new BitmapVectorColour((Color)value);

                OnVectorColourChanged();
                OnPropertyChanged("Colour"); // Notify the change
            }
        }
    }
}

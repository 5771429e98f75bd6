using System.Windows.Media;

namespace Views
{
    /// <summary>
    /// Vector style holding one editable colour; both properties raise the same change
    /// notifications.
    /// </summary>
    public sealed class VectorColourStyle : VectorStyleBase
    {
        private ColourHolder _Colour;

        public VectorColourStyle(ColourHolder colour)
        {
            _Colour = colour;
        }

        public override IVectorColour VectorColour
        {
            get => _Colour;
            set
            {
                // A null colour is routed through the Colour setter, which clears the holder and
                // also raises the notifications.
                if (value == null)
                    Colour = null;
                else if (value is ColourAdapter c)
                    _Colour = new ColourHolder(c.Colour);
                else
                    _Colour = (ColourHolder)value;

                NotifyVectorColourChanged();
                NotifyPropertyChanged("Colour"); // Notify the change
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
                {
                    // An existing holder is updated in place instead of replaced, so objects
                    // sharing it see the new colour.
                    if (_Colour == null)
                        _Colour = new ColourHolder((Color)value);
                    else
                        _Colour?.Update((Color)value);
                }

                NotifyVectorColourChanged();
                NotifyPropertyChanged("Colour"); // Notify the change
            }
        }
    }
}

/*
 * Adapts a single colour held as a ColourValue to the VectorColourBase contract, exposing it both
 * as an IVectorColour and as a nullable WPF Color. Both property setters write the same field and
 * then raise the same two change notifications, so listeners see an update whichever side is set.
 */
using System.Windows.Media;

namespace App.Commands
{
    public sealed class ColourVectorAdapter : VectorColourBase
    {
        /// <summary>
        /// Null means no colour; both getters pass that through as null.
        /// </summary>
        private ColourValue colourValue;

        public ColourVectorAdapter(ColourValue initialColour)
        {
            this.colourValue = initialColour;
        }

        public override IVectorColour VectorColour
        {
            get
            {
                return this.colourValue;
            }
            set
            {
                // Clearing goes through the Colour setter, which raises both notifications itself,
                // so on this path they are raised twice.
                if (value == null)
                {
                    this.Colour = null;
                }
                else if (value is ColourSource)
                {
                    // A ColourSource is not stored directly; only its current Colour is copied
                    // into a new ColourValue.
                    this.colourValue = new ColourValue(((ColourSource)value).Colour);
                }
                else
                {
                    // Any IVectorColour that is neither null nor a ColourSource must be a
                    // ColourValue, otherwise this cast throws InvalidCastException.
                    this.colourValue = (ColourValue)value;
                }
                this.NotifyOfPropertyChange();
                this.OnPropertyChanged(StringTable.Get(-543107058));
            }
        }

        public Color? Colour
        {
            get
            {
                ColourValue current = this.colourValue;
                if (current == null)
                {
                    return null;
                }
                return new Color?(current.Colour);
            }
            set
            {
                if (value == null)
                {
                    this.colourValue = null;
                }
                else
                {
                    // The first colour creates a ColourValue; later ones call SetColour on the
                    // existing instance instead of replacing it.
                    if (this.colourValue == null)
                    {
                        this.colourValue = new ColourValue(value.Value);
                    }
                    else
                    {
                        this.colourValue.SetColour(value.Value);
                    }
                }
                this.NotifyOfPropertyChange();
                this.OnPropertyChanged(StringTable.Get(-543107058));
            }
        }
    }
}

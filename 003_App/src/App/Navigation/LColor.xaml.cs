/*
 * Keeps a vector colour and a Lowrance colour choice in step, each writing to the other on change;
 * every VectorColour assignment ends by raising the change notification.
 */
namespace App.Navigation
{

    public sealed class VectorColourSelector : ColourSelectorBase
    {
        private VectorColourItem vectorColour;
		private readonly ColourChoice lowranceColour;
        public VectorColourSelector(VectorColourItem colour)
        {
			vectorColour = colour;
			lowranceColour = new ColourChoice(vectorColour?.LowranceColor?.Id);
            // Any property change on the choice rebuilds the vector colour from the selected Id,
            // or clears it when nothing is selected.
            LowranceColour.PropertyChanged += (sender, e) =>
            {
                VectorColour = LowranceColour.SelectedColor != null ? new VectorColourItem(LowranceColour.SelectedColor.Id) : null;
            };
		}
        public override IVectorColour VectorColour
        {
			get
			{
				return vectorColour;
			}
			set
			{
				if (value != vectorColour && value == null)
				{
					vectorColour = null;
					LowranceColour.SelectedColor = null;
				}
				else
				{
					// Other IVectorColour kinds clear the field but leave the choice's selection
					// untouched.
					if (!(value is VectorColourItem))
					{
						vectorColour = null;
					}
					else
					{
						// An item with the stored Id changes nothing, so a colour rebuilt from the
						// choice isn't pushed back.
						if (!((value as VectorColourItem).LowranceColor.Id == vectorColour?.LowranceColor?.Id))
						{
							vectorColour = (VectorColourItem) value;
							LowranceColour.SelectedColor = vectorColour.LowranceColor;
						}
					}
				}
				OnVectorColourChanged();
			}
        }

        public ColourChoice LowranceColour
        {
            get
            {
                return lowranceColour;
            }
        }
    }
}

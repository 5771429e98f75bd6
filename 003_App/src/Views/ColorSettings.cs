/*
 * Keeps a Lowrance color picker view model in step with the inherited SelectedColor. The picker is
 * built lazily from the Id of the current selection. The constructor wires two handlers: a picker
 * change becomes a new LowranceColorItem in SelectedColor, and SelectedColor turning null clears
 * the picker. Both handlers compare the property name against the same ResourceStrings lookup.
 */
namespace Views
{
    public sealed class ColorSettings : aoh
    {
        private LowranceColorSelectViewModel lowranceColor;
        public ColorSettings(gn c, nb d = null)
            : base(c, d)
        {
            // Only the null case flows this way; a non-null SelectedColor set later is not pushed
            // into a picker that already exists.
            PropertyChanged += delegate (object e, System.ComponentModel.PropertyChangedEventArgs s)
            {
                if (s.PropertyName == ResourceStrings.Lookup(-904167965) && SelectedColor == null)
                {
                    LowranceColor.SelectedColor = null;
                }
            };
            // Reading LowranceColor here creates the picker, so it starts from whatever
            // SelectedColor the base constructor left.
            LowranceColor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnLowranceColorChanged);
        }
        private void OnLowranceColorChanged(object c, System.ComponentModel.PropertyChangedEventArgs d)
        {
            if (d.PropertyName == ResourceStrings.Lookup(-904167965))
            {
                // A picker change rebuilds SelectedColor, or clears it once when the picker is
                // cleared, so the two handlers do not call each other again.
                if (LowranceColor.SelectedColor != null)
                {
                    SelectedColor = new LowranceColorItem(LowranceColor.SelectedColor);
                }
                else if (SelectedColor != null)
                {
                    SelectedColor = null;
                }
            }
        }
        public LowranceColorSelectViewModel LowranceColor
        {
            get
            {
                if (lowranceColor == null)
                {
                    if (SelectedColor == null)
                    {
                        lowranceColor = new LowranceColorSelectViewModel(default(int?));
                    }
                    else
                    {
                        // Assumes a non-null SelectedColor is a LowranceColorItem; the picker
                        // starts from its Id.
                        lowranceColor = new LowranceColorSelectViewModel((int?)((SelectedColor as LowranceColorItem).LowranceColor.Id));
                    }
                }
                return lowranceColor;
            }
        }
    }
}

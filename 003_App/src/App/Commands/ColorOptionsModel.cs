/*
 * Keeps the base view model's SelectedColor and a ColorPickerModel in step, so that picking or
 * clearing a color on either side reaches the other. The picker is built lazily from the current
 * selection's LowranceColor Id. Subscribing to it in the constructor forces that build right after
 * the base constructor runs.
 */
namespace App.Commands
{
    public sealed class ColorOptionsModel : ViewModelBase2
    {
        private ColorPickerModel lowranceColor;
    
        public ColorOptionsModel(SettingsContext settingsContext, SettingsOptions options = null) : base(settingsContext, options) {
            
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler((sender, e) => {
                // Only clearing flows from SelectedColor into the picker; a new non-null selection
                // is not pushed to it.
                if (e.PropertyName == "SelectedColor")
                    if (SelectedColor == null)
                        LowranceColor.SelectedColor = null;
            });

            LowranceColor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler((sender, e) => {
                if (e.PropertyName == "SelectedColor")
                {
                    if (LowranceColor.SelectedColor != null)
                        SelectedColor = new ColorSelection(LowranceColor.SelectedColor);
                    else if (SelectedColor != null)
                        SelectedColor = null;
                }
            });
        }
    
        public ColorPickerModel LowranceColor
        {
            get
            {
                if (lowranceColor == null)
                {
                    if (SelectedColor == null) lowranceColor = new ColorPickerModel(null);
                    else lowranceColor = new ColorPickerModel((SelectedColor as ColorSelection).LowranceColor.Id);
                }
                return lowranceColor;
            }
        }
    }
}

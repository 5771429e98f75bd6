/*
 * Exposes the selected colour swatch as a nullable WPF Color that a view can bind to. Setting a
 * value wraps it in a new ColourStop2, and setting null clears the selection. When the base class
 * reports a change to one property, the handler wired in the constructor re-raises it under the
 * same property name the setter raises, so bindings on the converted colour refresh.
 */
using System.Linq;
using LorroZo.Models;

namespace Views
{
    public sealed class ColorPickerViewModel : ColourSwatchBase
    {
        public ColorPickerViewModel(DepthPalette switchColorModel, IColouredItem configColorModel = null) : base(switchColorModel, configColorModel)
        {
            PropertyChanged += HandlePropertyChanged;
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == LocalizedStrings.Lookup(303945107))
            {
                OnPropertyChanged(LocalizedStrings.Lookup(303848570));
            }
        }


        public System.Windows.Media.Color? SelectedColorAsColor {
            get {
                if (SelectedColor != null)
                {
                    return SelectedColor.Color;
                }
                else
                {
                    return null;
                }
            }
            set {
                // Null goes through ClearSelectedColor rather than assigning null to
                // SelectedColor.
                if (value.HasValue)
                {
                    SelectedColor = new ColourStop2(value.Value);
                }
                else
                {
                    ClearSelectedColor();
                }

                OnPropertyChanged(LocalizedStrings.Lookup(303848570));
            }
        }

        public override bool Populated
        {
            get
            {
                // Reports populated only while a swatch is selected.
                return SelectedColor != null;
            }
        }
    }
}

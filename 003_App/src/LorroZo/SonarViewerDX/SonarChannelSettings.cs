/*
 * Holds one sonar channel's display settings (contrast, brightness, gain, noise reduction,
 * palette, zoom, position and visibility) and copies them through ICloneable. The constructor
 * starts with contrast 1, brightness 0, light noise reduction switched off, auto gain 0.8,
 * visible, and zoom 80.
 */
using System;
using LorroZo.Core;

namespace LorroZo.SonarViewerDX
{
    [Serializable]
    public class SonarChannelSettings:ICloneable
    {
        double _horizontal_zoom = 80d;
        public SonarChannelSettings()
        {
            Contrast = 1;
            Brightness = 0;
            NoiseReductionPasses = eNoiseReduction.Light;
            NoiseReduction = false;
            AutoGain = 0.8f;
            Visible = true;
            HorizontalZoom = 80d;
        }

        public eSonarChannel Channel { get; set; }
        public float Contrast { get; set; }
        public float Brightness { get; set; }
        public float AutoGain { get; set; }
        public bool NoiseReduction { get; set; }
        public string PaletteIdentifier { get; set; }
        public eNoiseReduction NoiseReductionPasses { get; set; }
        public double HorizontalZoom
        {
            get => _horizontal_zoom;
            set
            {
                // Zero is treated as unset and stored as 80. Every other value, negative ones
                // included, is kept as given.
                if (value == 0)
                {
                    _horizontal_zoom = 80;
                }
                else
                    _horizontal_zoom = value;
            }
        }

        public double Position { get; set; }
        public bool Visible { get; set; }
        public object Clone()
        {
            // Goes through the parameterless constructor, so its defaults are in place before the
            // initializer copies the listed properties.
            return new SonarChannelSettings()
            {
                Channel = Channel,
                Contrast = Contrast,
                Brightness = Brightness,
                AutoGain = AutoGain,
                NoiseReduction = NoiseReduction,
                PaletteIdentifier = PaletteIdentifier,
                NoiseReductionPasses = NoiseReductionPasses
            };
        }
    }
}

/*
 * Wraps a 12-unit sphere marker in the given colour as a pole visual.
 */
using System.Windows.Media;
using DevComponents.WpfRibbon;
using LorroZo.Models;

public sealed class ColourMarker : PoleVisual
{
	public ColourMarker(Color color) : base(new SphereMarker(color, 12d)) { }
}

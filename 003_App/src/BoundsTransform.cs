using System.Runtime.CompilerServices;
using System.Windows;

internal sealed class BoundsTransform : IRectProvider {
	private Rect extent;
	private float left;
	private float top;
	private float right;
	private float bottom;
	public BoundsTransform (Rect layerExtent, Rect mapExtent)
	{
		extent = layerExtent;
		SetBounds (mapExtent);
	}
	[SpecialName]
	public float GetLeft ()
	{
		return left;
	}
	private void SetLeft (float value)
	{
		left = value;
	}
	[SpecialName]
	public float GetTop ()
	{
		return top;
	}
	private void SetTop (float value)
	{
		top = value;
	}
	[SpecialName]
	public float GetRight ()
	{
		return right;
	}
	private void SetRight (float value)
	{
		right = value;
	}
	[SpecialName]
	public float GetBottom ()
	{
		return bottom;
	}
	private void SetBottom (float value)
	{
		bottom = value;
	}
	public void SetBounds (Rect bounds)
	{
		// The left and top fields hold scale ratios, and right and bottom hold offsets in a -1 to
		// 1 space. For example, if the extent is twice the width of the bounds, left is 2.
		SetLeft ((float)((double)extent.Width / bounds.Width));
		SetTop ((float)((double)extent.Height / bounds.Height));
		SetRight (-1f - ((float)((bounds.X - extent.X) / extent.Width) * 2f - 1f) * GetLeft ());
		SetBottom (((float)((bounds.Y - extent.Y) / extent.Height) * 2f - 1f) * GetTop () + 1f);
	}
}

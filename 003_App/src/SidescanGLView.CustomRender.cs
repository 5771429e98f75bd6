/*
 * Turns a visible sub-rectangle of a full rectangle into per-axis scales and translations. The
 * IRectProvider getters return these values instead of edges: GetTop and GetLeft give the
 * horizontal and vertical scales, and GetBottom and GetRight give the horizontal and vertical
 * translations.
 */
using System.Windows;

internal sealed class ViewportTransform2 : IRectProvider
{
	private Rect fullRect;

	private float offsetY;

	private float offsetX;

	private float translateY;

	private float translateX;

	public ViewportTransform2(Rect fullRect, Rect visibleRect)
	{
		this.fullRect = fullRect;
		SetOffsetY(1f);
		SetOffsetX(1f);
		SetTranslateY(0f);
		SetTranslateX(0f);
		SetBounds(visibleRect);
	}

	public ViewportTransform2()
	{
		SetOffsetY(1f);
		SetOffsetX(1f);
		SetTranslateY(0f);
		SetTranslateX(0f);
	}

	public float GetLeft()
	{
		return offsetY;
	}

	private void SetOffsetY(float value)
	{
		offsetY = value;
	}

	public float GetTop()
	{
		return offsetX;
	}

	private void SetOffsetX(float value)
	{
		offsetX = value;
	}

	public float GetRight()
	{
		return translateY;
	}

	private void SetTranslateY(float value)
	{
		translateY = value;
	}

	public float GetBottom()
	{
		return translateX;
	}

	private void SetTranslateX(float value)
	{
		translateX = value;
	}

	/// <summary>
	/// Full (0,0,100,100) with bounds (50,0,50,50) gives scales of 2 and translations of -1, while
	/// bounds equal to full give scales of 1 and translations of 0. The scales must be set first
	/// because the translations read them.
	/// </summary>
	public void SetBounds(Rect bounds)
	{
		SetOffsetX((float)(fullRect.Width / bounds.Width));
		SetOffsetY((float)(fullRect.Height / bounds.Height));
		SetTranslateX(-1f - ((float)((bounds.X - fullRect.X) / fullRect.Width) * 2f - 1f) * GetTop());
		SetTranslateY(((float)((bounds.Y - fullRect.Y) / fullRect.Height) * 2f - 1f) * GetLeft() + 1f);
	}
}

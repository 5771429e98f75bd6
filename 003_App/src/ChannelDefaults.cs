/*
 * Holds one sonar channel's display settings for editing. These are a header, a chosen palette,
 * and its own clone of the SonarChannelDefaults it was built with. Display, ShowDepthScale,
 * Contrast and Brightness read and write that clone directly. Slant-range correction and gain
 * adjust read as false unless the channel was built as primary, but their setters write the stored
 * value either way.
 */
using System.Collections.Generic;
using LorroZo;

public sealed class ChannelDefaults
{
	private readonly bool isPrimary;

	private string header;

	private SonarChannelDefaults defaults;

	private ColorPalette selectedPalette;

	public string Header
	{
		get
		{
			return header;
		}
		set
		{
			header = value;
		}
	}

	/// <summary>
	/// Asks PaletteFactory again on every read; the result is not cached here.
	/// </summary>
	public IEnumerable<ColorPalette> PaletteCollection => PaletteFactory.AvailablePalettes();

	public ColorPalette SelectedPalette
	{
		get
		{
			return selectedPalette;
		}
		set
		{
			selectedPalette = value;
		}
	}

	public bool Display
	{
		get
		{
			return GetDefaults().Display;
		}
		set
		{
			GetDefaults().Display = value;
		}
	}

	public bool ShowDepthScale
	{
		get
		{
			return GetDefaults().ShowScale;
		}
		set
		{
			GetDefaults().ShowScale = value;
		}
	}

	public int Contrast
	{
		get
		{
			return GetDefaults().Contrast;
		}
		set
		{
			GetDefaults().Contrast = value;
		}
	}

	public int Brightness
	{
		get
		{
			return GetDefaults().Brightness;
		}
		set
		{
			GetDefaults().Brightness = value;
		}
	}

	public ChannelDefaults(string header, SonarChannelDefaults defaults, ColorPalette palette, bool isPrimary = false)
	{
		Header = header;
		// The setters below change this clone and never the caller's object, so callers read the
		// edited values back through GetDefaults.
		SetDefaults(defaults.Clone() as SonarChannelDefaults);
		SelectedPalette = palette;
		this.isPrimary = isPrimary;
	}

	public bool IsPrimary()
	{
		return isPrimary;
	}

	public SonarChannelDefaults GetDefaults()
	{
		return defaults;
	}

	public void SetDefaults(SonarChannelDefaults value)
	{
		defaults = value;
	}

	/// <summary>
	/// A non-primary channel reports false even when the stored flag is true.
	/// </summary>
	public bool IsSlantRangeCorrect()
	{
		if (IsPrimary())
		{
			return GetDefaults().SlantRangeCorrect;
		}
		return false;
	}

	public void SetSlantRangeCorrect(bool value)
	{
		GetDefaults().SlantRangeCorrect = value;
	}

	public bool IsGainAdjust()
	{
		if (IsPrimary())
		{
			return GetDefaults().GainAdjust;
		}
		return false;
	}

	public void SetGainAdjust(bool value)
	{
		GetDefaults().GainAdjust = value;
	}
}

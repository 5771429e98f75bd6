/*
 * Holds three separate lists of colour palettes behind get and set methods. Each getter returns
 * the stored list itself, so changes made by callers show up here, and each list is null until it
 * is set.
 */
using System.Collections.Generic;

public sealed class ItemListHolder
{
    private List<ColorPalette> primaryItems;

    private List<ColorPalette> secondaryItems;

    private List<ColorPalette> tertiaryItems;

    public ItemListHolder()
    {
    }

    public List<ColorPalette> GetPrimaryItems()
    {
        return primaryItems;
    }

    public void SetPrimaryItems(List<ColorPalette> value)
    {
        primaryItems = value;
    }

    public List<ColorPalette> GetSecondaryItems()
    {
        return secondaryItems;
    }

    public void SetSecondaryItems(List<ColorPalette> value)
    {
        secondaryItems = value;
    }

    public List<ColorPalette> GetTertiaryItems()
    {
        return tertiaryItems;
    }

    public void SetTertiaryItems(List<ColorPalette> value)
    {
        tertiaryItems = value;
    }
}

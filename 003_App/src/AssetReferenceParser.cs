/*
 * Turns a reference string into a colour source: a leading 'A' or 'R' picks the parser for the
 * remaining characters, and anything else throws.
 */
using System;

public static class AssetReferenceParser
{
    public static IColourSource ParseReference(string reference)
    {
        if (reference[0] == 'A')
        {
            return LowranceColourItem.Parse(reference.Substring(1, reference.Length - 1));
        }
        if (reference[0] == 'R')
        {
            return BitmapVectorColour.Parse(reference.Substring(1, reference.Length - 1));
        }
        throw new Exception(StringTable.Lookup(303924219));
    }
}

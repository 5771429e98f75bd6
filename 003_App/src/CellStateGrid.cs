/*
 * Keeps a three-state mark per cell of a width-by-height grid, storing Set cells as bits and
 * Partial cells as a set of flat indices; Set takes precedence, so a cell found in both reads as
 * Set.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class CellStateGrid
{
    internal enum CellMark
    {
        Unset = 0,
        Partial = 1,
        Set = 2
    }

    private readonly BitArray _bits_set_array;
    private readonly HashSet<int> _partial_value_set;
    private readonly int _width;
    private readonly int _height;

    internal CellStateGrid(int width, int height)
    {
        _width = width;
        _height = height;
        _bits_set_array = new BitArray(width * height);
        _partial_value_set = new HashSet<int>();
    }

    /// <summary>
    /// Row-major flat index: with width 10, cell (3, 2) maps to 2 * 10 + 3 = 23.
    /// </summary>
    int _ConvertToArrayIndex(int x, int y) { return y * _width + x; }

    internal void SetMark(int x, int y, CellMark val)
    {
        if (x < 0 || y < 0)
            return;

        switch (val)
        {
            case CellMark.Set:                    
                _bits_set_array[_ConvertToArrayIndex(x, y)] = true;
                if (_partial_value_set.Contains(_ConvertToArrayIndex(x, y)))
                    _partial_value_set.Remove(_ConvertToArrayIndex(x, y));
                break;
            case CellMark.Partial:
                // A Partial mark on a cell already Set is stored but stays hidden, because GetMark
                // checks the bits first.
                _partial_value_set.Add(_ConvertToArrayIndex(x, y));
                break;
            // Unset changes nothing, so this method never clears a mark.
            default: break;
        }
    }

    internal CellMark GetMark(int x, int y)
    {
        if (x < 0 || y < 0)
            return CellMark.Unset;

        if (_bits_set_array[_ConvertToArrayIndex(x, y)])
            return CellMark.Set;
        if (_partial_value_set.Contains(_ConvertToArrayIndex(x, y)))
            return CellMark.Partial;

        return CellMark.Unset;
    }
}

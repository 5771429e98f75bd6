/*
 * Lists coordinate formats; Undefined, at zero, is the default value.
 */
using System;

namespace App.Commands
{
    public enum CoordinateFormat
    {
        Undefined = 0,
        DegreesMinutesSeconds,
        DegreesMinutesDecimal,
        Decimal
    }
}

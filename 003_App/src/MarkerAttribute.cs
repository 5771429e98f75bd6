/*
 * Attribute with no data, allowed once per type and not inherited by derived types.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false, AllowMultiple = false)]
public sealed class MarkerAttribute : Attribute
{
    public MarkerAttribute()
    {
    }
}

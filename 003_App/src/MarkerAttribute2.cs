/*
 * Marker attribute with no data. It can be applied once to a type, member, interface or delegate,
 * and derived classes do not inherit it.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false, AllowMultiple = false)]
public sealed class MarkerAttribute2 : Attribute
{
    public MarkerAttribute2()
    {
    }
}

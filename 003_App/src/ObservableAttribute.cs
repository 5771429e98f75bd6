/*
 * Memberless marker attribute, placed once on a method or property, not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
public sealed class ObservableAttribute : Attribute
{
}

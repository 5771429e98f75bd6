/*
 * Holds a mutable float minimum and maximum pair, and declares a marker attribute limited to
 * generic type parameters.
 */
using System;

internal sealed class FloatRange {

	internal float Maximum;

	internal float Minimum;

	/// <summary>
	/// The defaults span the whole float range.
	/// </summary>
	internal FloatRange(float minimum = float.MinValue, float maximum = float.MaxValue) {
		Minimum = minimum;
		Maximum = maximum;
	}
}

[AttributeUsage(AttributeTargets.GenericParameter, Inherited = false, AllowMultiple = false)]
public sealed class GenericParameterAttribute : Attribute {

	public GenericParameterAttribute() {
	}
}

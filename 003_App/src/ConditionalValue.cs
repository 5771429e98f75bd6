/*
 * Pairs a value function with an optional condition over a layer component and line style, and
 * returns a fixed default when the condition fails.
 */
using System;
using LorroZo.Models.ProjectLayers;

public sealed class ConditionalValue<T>
{
	private readonly Func<VectorMapLayerComponent, LineStyle2, T> valueFunc;

	private readonly Func<VectorMapLayerComponent, LineStyle2, bool> condition;

	private readonly bool alwaysMatches;

	private readonly T defaultValue;

	public ConditionalValue(Func<VectorMapLayerComponent, LineStyle2, T> valueFunc, Func<VectorMapLayerComponent, LineStyle2, bool> condition = null, bool alwaysMatches = false, T defaultValue = default(T))
	{
		this.condition = condition;
		this.valueFunc = valueFunc;
		this.alwaysMatches = alwaysMatches;
		this.defaultValue = defaultValue;
	}

	public bool Matches(VectorMapLayerComponent component, LineStyle2 style)
	{
		// alwaysMatches widens only Matches. Evaluate ignores it, so a value with a false
		// condition still yields defaultValue.
		return condition == null || condition(component, style) || alwaysMatches;
	}

	public T Evaluate(VectorMapLayerComponent component, LineStyle2 style)
	{
		if (condition == null || condition(component, style))
		{
			return valueFunc(component, style);
		}
		return defaultValue;
	}
}

/*
 * Depth reading with a priority and a weight, comparable so that sorting puts higher priority
 * first.
 */
using System;

internal sealed class DepthSample3 : IComparable
{
    internal float Weight;
    internal float Priority;
    internal float Depth;

    internal DepthSample3(float depth, float priority, float weight)
    {
        Depth = depth;
        Priority = priority;
        Weight = weight;
    }

    public int CompareTo(object other)
    {
        return CompareByPriority((DepthSample3)other);
    }

    private int CompareByPriority(DepthSample3 other)
    {
        // The operands are reversed, so priorities 2 and 5 sort as 5, then 2.
        return other.Priority.CompareTo(Priority);
    }
}

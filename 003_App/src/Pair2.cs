/*
 * Immutable two-value pair with value equality, a hash code built from both parts, and text output
 * formatted through a string-table pattern.
 */
using System;
using System.Collections.Generic;

internal sealed class Pair2<T0, T1> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 _first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 _second;

    [System.Diagnostics.DebuggerHidden]
    public Pair2(T0 first, T1 second) {
        _first = first;
        _second = second;
    }

    public T0 First() {
        return _first;
    }

    public T1 Second() {
        return _second;
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        Pair2<T0, T1> other = obj as Pair2<T0, T1>;
        // Same reference, or both parts equal by their default comparers; null parts equal null
        // parts.
        return (object)this == (object)other || other != null && EqualityComparer<T0>.Default.Equals(_first, other._first) &&
               EqualityComparer<T1>.Default.Equals(_second, other._second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // Uses the same default comparers as Equals, so equal pairs always hash alike.
        return (1363160728 + EqualityComparer<T0>.Default.GetHashCode(_first)) * -1521134295 +
               EqualityComparer<T1>.Default.GetHashCode(_second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        string format = StringTable.Lookup(303943207);
        object[] args = new object[2];
        // Null parts become null arguments, which string.Format renders as empty text.
        args[0] = _first != null ? _first.ToString() : null;
        args[1] = _second != null ? _second.ToString() : null;
        return string.Format((IFormatProvider)null, format, args);
    }
}

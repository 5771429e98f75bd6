/*
 * Immutable two-value holder with value equality, so it can serve as a dictionary or set key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace LorroZo
{
	sealed class Pair<T0,T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;
		[DebuggerHidden]
		public Pair(T0 firstValue, T1 secondValue)
		{
			first = firstValue;
			second = secondValue;
		}
		public T0 First()
		{
			return first;
		}
		public T1 Second()
		{
			return second;
		}
		[DebuggerHidden]
		public override bool Equals(object obj)
		{
			Pair<T0, T1> other = obj as Pair<T0, T1>;
			// Equal when both members match under their types' default comparers; a null or
			// non-Pair argument is never equal.
			return ReferenceEquals(this, other) || (other != null && EqualityComparer<T0>.Default.Equals(first, other.first) && EqualityComparer<T1>.Default.Equals(second, other.second));
		}
		[DebuggerHidden]
		public override int GetHashCode()
		{
			// Mixes both members' hashes, so equal pairs hash alike; a null member hashes as zero
			// through the default comparer.
			return (2123307783 + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
		}
		[DebuggerHidden]
		public override string ToString()
		{
			string format = StringTable.Lookup(303943392);
			object[] array = new object[2];
			// Null members are passed as null and format as empty text.
			array[0] = first != null ? first.ToString() : null;
			array[1] = second != null ? second.ToString() : null;
			return string.Format((IFormatProvider)null, format, array);
		}
	}
}

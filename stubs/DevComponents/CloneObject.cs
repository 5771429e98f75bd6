// Stand-in for the DevComponents WPF controls library (not served by any registry): its
// CloneObject helper, which copies an object and the items of a list.
using System;
using System.Collections;
using System.Reflection;

namespace DevComponents.WPF.Controls
{
    public static class CloneObject
    {
        /// <summary>
        /// A list comes back as a new list of the same type holding copies of its items; an item
        /// is copied by its public Clone() where it has one, otherwise member by member.
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (source is IList list)
            {
                var copy = (IList)Activator.CreateInstance(source.GetType());
                foreach (var item in list)
                {
                    copy.Add(CloneItem(item));
                }
                return (T)copy;
            }
            return (T)CloneItem(source);
        }

        private static object CloneItem(object item)
        {
            if (item == null)
            {
                return null;
            }
            var clone = item.GetType().GetMethod("Clone", Type.EmptyTypes);
            if (clone != null)
            {
                return clone.Invoke(item, null);
            }
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }
    }
}

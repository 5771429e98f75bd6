// Stands in for DevComponents.WPF.Controls.EnumerableExtensions: the item count of an untyped sequence.
using System.Collections;

namespace DevComponents.WPF.Controls
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A null sequence counts as empty.
        /// </summary>
        public static int Count(IEnumerable source)
        {
            var count = 0;
            if (source != null)
                foreach (var item in source)
                    count++;
            return count;
        }
    }
}

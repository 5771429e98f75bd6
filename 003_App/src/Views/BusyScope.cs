using System.Collections.Generic;

namespace Views
{
    /// <summary>
    /// The long-running jobs under way (an export, a save), each with its description. The main
    /// window asks for confirmation before closing while any is active.
    /// </summary>
    public static class BusyScope
    {
        private static readonly Dictionary<int, string> activeScopes = new Dictionary<int, string>();

        private static int lastId;

        /// <summary>
        /// Marks a job as started and returns the token that ends it.
        /// </summary>
        public static int Begin(string description)
        {
            lock (activeScopes)
            {
                activeScopes[++lastId] = description;
                return lastId;
            }
        }

        public static void End(int token)
        {
            lock (activeScopes)
            {
                activeScopes.Remove(token);
            }
        }

        public static IList<string> GetActiveScopes()
        {
            lock (activeScopes)
            {
                return new List<string>(activeScopes.Values);
            }
        }
    }
}

/*
 * Orders SonarSample entries from most to least recently touched in a linked list that List()
 * creates on first use. Touch moves a sample to the front, so TakeOldest reads the back, removing
 * it if asked, and returns null when the list is empty.
 */
using System.Collections.Generic;

    internal sealed class RecentItemCache
    {
        private LinkedList<SonarSample> _list;
        public RecentItemCache()
        {
           
        }

        private LinkedList<SonarSample> List()
        {
            if (_list == null)
                _list = new LinkedList<SonarSample>();
            return _list;
        }

        internal SonarSample TakeOldest(bool remove)
        {
            if (List().Count > 0)
            {
                var result = List().Last.Value;
                if (remove)
                    List().RemoveLast();
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Removing any existing copy before adding keeps each sample in the list at most once.
        /// </summary>
        internal void Touch(SonarSample line)
        {
            if (List().Contains(line))
                List().Remove(line);
            List().AddFirst(line);

        }

        public void Clear2()
        {
            List().Clear();
        }
    }

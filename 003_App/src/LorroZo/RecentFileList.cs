/*
 * Keeps a list of recent-file entries that serializes as an XML array of RecentFileDetails and can
 * be copied through ICloneable.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroZo
{
    [Serializable]
    public class RecentFileList : ICloneable
    {
        #region Private Fields

        private List<RecentFileDetails> _recent_files;

        #endregion Private Fields

        #region Constructors

        public RecentFileList()
        {
        }

        #endregion Constructors

        #region Public Properties

        [XmlArrayItem(typeof(RecentFileDetails))]
        public List<RecentFileDetails> RecentFiles
        {
            get
            {
                // Created on first read, so callers never get null; assigning null only means a
                // new empty list appears on the next read.
                if (_recent_files == null)
                {
                    _recent_files = new List<RecentFileDetails>();
                }
                return _recent_files;
            }
            set
            {
                _recent_files = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Copies the list but not its entries: both lists hold the same RecentFileDetails objects,
        /// so editing an entry shows in both.
        /// </summary>
        public object Clone() =>
            new RecentFileList
            {
                RecentFiles = new List<RecentFileDetails>(RecentFiles)
            };

        #endregion Public Methods
    }
}

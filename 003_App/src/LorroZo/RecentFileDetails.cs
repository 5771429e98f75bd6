/*
 * Holds one recent-file entry, a file type and a file name, in a serializable class with a
 * parameterless constructor.
 */
using System;

namespace LorroZo
{
    [Serializable]
    public class RecentFileDetails
    {
        #region Constructors

        public RecentFileDetails() { }

        #endregion Constructors

        #region Public Properties

        public eFileType FileType { get; set; }

        public string FileName { get; set; }

        #endregion Public Properties
    }
}

/*
 * Holds five background map directory levels, each a name with a flag saying whether it is used.
 * Both types raise property change notifications through ViewModelBase2. The collection creates
 * each level the first time it is read, so Level1 to Level5 never return null. CloneCollection
 * builds a new collection that refers to the same level objects.
 */
using ProtoBuf;
using System.Xml.Serialization;
using System;

namespace LorroZo.Models
{
    [Serializable]
    public sealed class BackgroundMapDirectory : ViewModelBase2
    {
        private string _level;
        private bool _use_level;

        /// <summary>
        /// A new level starts with an empty name and switched off. Both values go through the
        /// setters, so change notifications are raised here too.
        /// </summary>
        public BackgroundMapDirectory()
        {
            Level = string.Empty;
            UseLevel = false;
        }

        /// <summary>
        /// Directory level name
        /// </summary>
        public string Level
        {
            get { return _level; }
            set
            {
                _level = value;
                OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Whether to use this assignment
        /// </summary>
        public bool UseLevel
        {
            get { return _use_level; }
            set
            {
                _use_level = value;
                OnPropertyChanged("UseLevel");
            }
        }
    }

    [Serializable]
    public sealed class BackgroundMapDirectoryCollection : ViewModelBase2, ICloneable
    {
        private BackgroundMapDirectory _level1;
        private BackgroundMapDirectory _level2;
        private BackgroundMapDirectory _level3;
        private BackgroundMapDirectory _level4;
        private BackgroundMapDirectory _level5;

        public BackgroundMapDirectoryCollection()
        {
        }

        /// <summary>
        /// First background map level
        /// </summary>
        public BackgroundMapDirectory Level1
        {
            get { return _level1 ?? (_level1 = new BackgroundMapDirectory()); }
            // Setting null is allowed; the next read replaces it with a fresh default level. The
            // level setters raise no change notification.
            set { _level1 = value; }
        }

        /// <summary>
        /// Second background map level
        /// </summary>
        public BackgroundMapDirectory Level2
        {
            get { return _level2 ?? (_level2 = new BackgroundMapDirectory()); }
            set { _level2 = value; }
        }

        /// <summary>
        /// Third background map level
        /// </summary>
        public BackgroundMapDirectory Level3
        {
            get { return _level3 ?? (_level3 = new BackgroundMapDirectory()); }
            set { _level3 = value; }
        }

        /// <summary>
        /// Fourth background map level
        /// </summary>
        public BackgroundMapDirectory Level4
        {
            get { return _level4 ?? (_level4 = new BackgroundMapDirectory()); }
            set { _level4 = value; }
        }

        /// <summary>
        /// Fifth background map level
        /// </summary>
        public BackgroundMapDirectory Level5
        {
            get { return _level5 ?? (_level5 = new BackgroundMapDirectory()); }
            set { _level5 = value; }
        }

        /// <summary>
        /// Explicit interface implementation, so ICloneable callers get an object. Code holding the
        /// concrete type can call CloneCollection for the typed result.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.CloneCollection();
        }

        public BackgroundMapDirectoryCollection CloneCollection()
        {
            // Reading each level on this instance first creates any level that is missing. The
            // same object is then assigned to the copy, so editing Level or UseLevel through the
            // copy also changes it in the original.
            return new BackgroundMapDirectoryCollection()
            {
                Level1 = Level1,
                Level2 = Level2,
                Level3 = Level3,
                Level4 = Level4,
                Level5 = Level5
            };
        }
    }
}

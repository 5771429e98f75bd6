/*
 * Holds one docked window's edge, size and auto-hide flag for serialization.
 */
using System;
using System.Windows.Controls;

namespace LorroZo
{
    [Serializable]
    public class DockWindowLayout
    {
        public DockWindowLayout()
        {

        }

        public Dock DockPosition { get; set; }
        public double Size { get; set; }
        public bool AutoHide { get; set; }
    }
}

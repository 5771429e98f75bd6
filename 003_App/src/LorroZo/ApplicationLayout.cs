/*
 * Holds four dock-window layouts, one for each tool area, for serialization. Each stays null until
 * it is assigned.
 */
using System;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace LorroZo
{
    [Serializable]
    public class ApplicationLayout
    {
        public ApplicationLayout()
        {
        }
        
        /// <summary>
        /// Gets or sets the layout.
        /// </summary>
        public DockWindowLayout EditWindowLayout { get; set; }

        public DockWindowLayout WaypointsWindowLayout { get; set; }
        public DockWindowLayout DashboardLayout { get; set; }
        public DockWindowLayout LayersLayout { get; set; }
    }
}

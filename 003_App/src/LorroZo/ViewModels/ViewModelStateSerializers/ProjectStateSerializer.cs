/*
 * Serializable saved state of a project: the view mode, the selected palette name and bottom
 * hardness visibility.
 */
using System;

namespace LorroZo.ViewModels.ViewModelStateSerializers
{
    [Serializable]
    public class ProjectStateSerializer
    {
        public eProjectView ProjectView { get; set; }
        public string selected_palette { get; set; }
        public bool show_bottom_hardness { get; set; }
    }
}

using LorroZo.Models;
using System.ComponentModel;
using LorroZo.Core.Geo.Geometry;

namespace LorroZo.UserControls
{
    /// <summary>
    /// Represents one project rendered
    /// </summary>
    public class VisualAssetProjectAsset : SelectableItem
    {
        private LorroZo.Models.Project _project;
        /// <summary>
        /// Held in a field so the handler lives as long as this asset; PropertyChangedEventManager
        /// keeps only a weak reference to its listener.
        /// </summary>
        private readonly WeakEventListener<System.EventArgs> _onChanged;

        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="project"></param>
        public VisualAssetProjectAsset(LorroZo.Models.Project project)
        {
            Project = project;
            _onChanged = new WeakEventListener<System.EventArgs>((o, args) =>
            {
                // Any change on the project is relayed as a change of this whole asset.
                if (VisualAssetChanged != null)
                    VisualAssetChanged(this);
            });
            PropertyChangedEventManager.AddListener(Project, _onChanged, string.Empty);

            CanMouseOver = true;
            CanSelect = true;
            CanDrag = false;
            CanMultiSelect = true;
        }

        /// <summary>
        /// Get the assigned project
        /// </summary>
        public LorroZo.Models.Project Project { get { return _project; } internal set { _project = value; } }

        /// <summary>
        /// True when the project's whole extent lies within the multiselect.
        /// </summary>
        /// <param name="extent"></param>
        /// <returns></returns>
        public override bool MultiSelect(GeographicExtent extent)
        {
            if (extent != null && Project != null && Project.Extent != null
                && extent.Contains(Project.Extent.MinLatitude, Project.Extent.MinLongitude)
                && extent.Contains(Project.Extent.MaxLatitude, Project.Extent.MaxLongitude))
                return true;

            return false;
        }

        /// <summary>
        /// Opens the project's view
        /// </summary>
        public override void Edit()
        {
            global::Views.MainViewHost.Instance.ActiveViewModel = global::Views.MainViewModel.FindViewModel(Project, true);
        }
    }
}

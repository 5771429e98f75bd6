/*
 * Collects the choices for importing a track: its name, GPS sounder profile, and whether to add it
 * to a new or existing project sized to the track. Changes can be applied only once a track name
 * is entered, and NewProject and ExistingProject are kept as opposites.
 */
using LorroZo.Models;
using System.Collections.Generic;

internal sealed class TrackImportViewModel : ViewModelBase
{
    private string trackName;
    private Project selectedProject;
    private bool addTrackToProject;
    private bool existingProject;
    /// <summary>
    /// Falls back to a fresh profile when the application has no default one.
    /// </summary>
    private GPSSounderProfile selectedGPSProfile = AppState.DefaultProfile() ?? new GPSSounderProfile();
    /// <summary>
    /// Starts on a new project, which matches existingProject's default of false.
    /// </summary>
    private bool newProject = true;
    private bool sizeProjectToTrack = true;

    public string TrackName
    {
        get { return trackName; }
        set
        {
            trackName = value;
            OnPropertyChanged(StringTable.Lookup(303955681));
        }
    }

    /// <summary>
    /// A null or empty name keeps changes from being applied.
    /// </summary>
    protected override bool CanApplyChanges()
    {
        return !string.IsNullOrEmpty(TrackName);
    }

    protected override void ApplyChanges()
    {
        base.ApplyChanges();
    }

    public GPSSounderProfile SelectedGPSProfile
    {
        get { return selectedGPSProfile; }
        set
        {
            selectedGPSProfile = value;
            OnPropertyChanged(StringTable.Lookup(303873425));
        }
    }

    public IEnumerable<GPSSounderProfile> GPSProfiles
    {
        get { return AppState.GetProfiles(); }
    }

    public Project SelectedProject
    {
        get { return selectedProject; }
        set
        {
            selectedProject = value;
            OnPropertyChanged(StringTable.Lookup(303873470));
        }
    }

    /// <summary>
    /// Lists every Project asset loaded in the current workspace.
    /// </summary>
    public IEnumerable<NamedRecord> Projects
    {
        get { return WorkspaceManager.Instance.WorkspaceAssets[typeof(Project)]; }
    }

    public bool AddTrackToProject
    {
        get { return addTrackToProject; }
        set
        {
            addTrackToProject = value;
            OnPropertyChanged(StringTable.Lookup(303872576));
        }
    }

    public bool NewProject
    {
        get { return newProject; }
        set
        {
            // The inequality check stops the two setters from recursing. Setting NewProject to
            // false sets ExistingProject to true, and its attempt to set NewProject to false again
            // does nothing. ExistingProject's notification is raised before NewProject's.
            if (value != newProject)
            {
                newProject = value;
                ExistingProject = !value;
                OnPropertyChanged(StringTable.Lookup(303941652));
            }
        }
    }

    public bool ExistingProject
    {
        get { return existingProject; }
        set
        {
            if (value != existingProject)
            {
                existingProject = value;
                NewProject = !value;
                OnPropertyChanged(StringTable.Lookup(303872616));
            }
        }
    }

    public bool SizeProjectToTrack
    {
        get { return sizeProjectToTrack; }
        set
        {
            sizeProjectToTrack = value;
            OnPropertyChanged(StringTable.Lookup(303872626));
        }
    }
}

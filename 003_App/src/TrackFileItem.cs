using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using LorroZo.Models;
using Views;

public abstract class TrackFileItem : ViewModelBase2
{
    protected GPSSounderProfile fileProfile;
    private bool show = true;
    private DuplicateState duplicateStatus;
    private string baseName;
    private string extendedName;
    private string fullFilename;
    private int numberElements;
    private DateTimeOffset time;
    private NamedRecord model;
    private bool selectedForImport;

    public abstract ImageSource TypeIcon { get; }

    public abstract void MarkDuplicates(IEnumerable<TrackFileItem> allItems, LayerFlags flags);

    // ReSharper disable once UnusedMemberInSuper.Global
    public abstract object ToolTipValue { get; }

    protected TrackFileItem(string name, string ext, string fullFilename, int numberElements, DateTimeOffset time, NamedRecord location, GPSSounderProfile profile)
    {
        Model = location;
        FullFilename = fullFilename;
        NumberElements = numberElements;
        Time = time;
        extendedName = ext;
        baseName = name;
        // The profile is cloned so that later changes to the caller's profile don't alter this
        // item.
        fileProfile = profile.GetCopy();
    }

    /// <summary>
    /// Duplicate status only gets stronger: Exact always wins, and Partial is set only over None. A
    /// later None or Partial never clears an existing mark.
    /// </summary>
    protected void MarkDuplicatesWith(DuplicateState state)
    {
        if (state == DuplicateState.Exact)
        {
            DuplicateStatus = DuplicateState.Exact;
            return;
        }

        if ((state == DuplicateState.Partial) && (DuplicateStatus == DuplicateState.None))
        {
            DuplicateStatus = DuplicateState.Partial;
        }
    }

    #region Public Properties

    /// <summary>
    /// Gets or sets whether the item is shown on the map.
    /// </summary>
    public bool Show
    {
        get => show;
        set
        {
            show = value;
            OnPropertyChanged(nameof(Show));
        }
    }

    public DuplicateState DuplicateStatus
    {
        get => duplicateStatus;
        set
        {
            duplicateStatus = value;
            OnPropertyChanged(nameof(DuplicateStatus));
        }
    }

    /// <summary>
    /// Gets or sets the base name of the life i.e without extended information (this can be changed).
    /// </summary>
    public string BaseName
    {
        get => baseName;
        set
        {
            baseName = value;
            // Setting the base name rebuilds Name from the base and extended parts. Setting
            // ExtendedName alone does not rebuild it.
            Name = baseName + (extendedName ?? string.Empty);
        }
    }

    /// <summary>
    /// Gets or sets the extended information appended to the base name.
    /// </summary>
    public string ExtendedName
    {
        get => extendedName;
        set
        {
            extendedName = value; OnPropertyChanged(nameof(ExtendedName));
        }
    }

    /// <summary>
    /// Gets or sets the name of the file. This is a concatenation of the base plus the extended name.
    /// </summary>
    public string Name
    {
        // The name is stored on the model, so a null model makes Name throw.
        get => Model.Name;
        set
        {
            Model.Name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    /// <summary>
    /// Gets the file name part of the full path.
    /// </summary>
    public string Filename => Path.GetFileName(FullFilename);

    /// <summary>
    /// Gets or sets the a fully qualified path to the file
    /// </summary>
    public string FullFilename
    {
        get => fullFilename;
        set => fullFilename = value;
    }

    /// <summary>
    /// Gets or sets the number of items in the collection that this represents.
    /// </summary>
    public int NumberElements
    {
        get => numberElements;
        set => numberElements = value;
    }

    /// <summary>
    /// Gets or sets the time of the item
    /// </summary>
    public DateTimeOffset Time
    {
        get => time;
        set => time = value;
    }

    /// <summary>
    /// Gets the time converted to the time zone of the user's preferences.
    /// </summary>
    public string TimeLocalUtc => DepthUnitConverter.ToDisplayTime(Time, SettingsStore.GetTimeZone()).ToString(StringTable.Lookup(303926342));

    /// <summary>
    /// Gets or sets model of the file which contains the actual data for the file (either a depthtrack or waypoints file)
    /// </summary>
    public NamedRecord Model
    {
        get => model;
        set => model = value;
    }

    /// <summary>
    ///  Gets the type of the model (depth tracks and waypoints only)
    /// </summary>
    public string Type
    {
        get
        {
            // Only depth-track and waypoint models are allowed; any other model type throws here.
            if (Model is GPSDepthTrack)
                return "  DepthTrack  ";
            if (Model is WaypointCollection)
                return "  Waypoints  ";

            throw new Exception("MapSymbol does not have either a depthtrack or waypoint collection assigned to Typeck member");
        }
    }

    public bool SelectedForImport
    {
        get => selectedForImport;
        set
        {
            selectedForImport = value; OnPropertyChanged(nameof(SelectedForImport));
        }
    }
    
    #endregion
}

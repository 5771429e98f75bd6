/// <summary>
/// Base for map source editor view models. Edit is true when an existing source is being edited.
/// FriendlyName starts from a string-table default, and setting it records NameChanged. Derived
/// classes supply WindowTitle and set the new or edited source through the protected setters.
/// </summary>
public abstract class MapSourceEditorBase : ViewModelBase
{
    private LorroZo.MapTiles.BruTileMapTileSource newMapSource;
    private LorroZo.MapTiles.BruTileMapTileSource editMapSource;
 	protected bool NameChanged;

    public abstract string WindowTitle { 
    	get;
    }

    protected string DefaultName = StringTable.Lookup(303848795);

    protected MapSourceEditorBase() {
    }
    public bool Edit {get { return EditMapSource != null; }}
    public LorroZo.MapTiles.BruTileMapTileSource NewMapSource {
        get {
            return newMapSource;
        }

        protected set {
            this.newMapSource = value;
        }
    }

    public LorroZo.MapTiles.BruTileMapTileSource EditMapSource {
        get {
            return editMapSource;
        }

        protected set {
            this.editMapSource = value;
        }
    }

    public string FriendlyName {
        get {
            return DefaultName;
        }

        set {
            DefaultName = value;
            NameChanged = true;
        }
    }
}

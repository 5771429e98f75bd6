/*
 * Holds a polygon map layer: its polygon components plus a few settings (source file name,
 * palette, display label, extent and a selectable flag) that round-trip through string key-value
 * pairs. The attribute constructor reads those pairs back by matching keys from StringTable.Lookup
 * and marks the layer as needing a component load. SerializationAttributes writes the pairs out
 * ahead of the base class's pairs. LoadComponents refills the components from the workspace
 * database, and Clone copies the settings and components and saves the gridded data again through
 * Save(null).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroZo.Core.Geo.Geometry;
using LorroZo.Models.ProjectLayers;

public class PolygonMapLayer : MapLayer
{
    /// <summary>
    /// Built once in the static constructor, this holds the same keys the attribute constructor
    /// reads, for SerializationAttributeStrings.
    /// </summary>
    private static readonly List<string> serializationKeys;
    private string sourceFileName;
    private string displayLabel;
    private ColorPalette linkedDataSource;
    private bool isSelectable;
    private GeographicExtent extent;
    private List<PolygonMapLayerComponent> polygonComponents;
    static PolygonMapLayer( )
    {
        serializationKeys = new List<string>( 5 )
        {
            StringTable.Lookup(303924646),StringTable.Lookup(303923799),StringTable.Lookup(303923719),StringTable.Lookup(303923768),StringTable.Lookup(303923950),
        };
    }
    public PolygonMapLayer( IEnumerable<Tuple<string, string>> attributes,
        string name, MapLayer.eProjectMapLayerType type, bool generated, bool visible, float opacity )
        : base( name, type, generated, visible, opacity )
    {
        // The default palette is set before the attribute loop, so it stays in place when no
        // palette key is present.
        SetLinkedDataSource( PaletteFactory.DefaultPalette( ) );
        // This constructor does not create the component list. The list stays null until
        // LoadComponents or SetPolygonComponents supplies one, so ReplaceComponents and
        // MapLayerComponents need that to happen first.
        RequiresComponentLoad = true;
        if( attributes == null ) return;
        // Unknown keys are ignored, and a repeated key overwrites the earlier value. bool.Parse
        // throws on anything other than true or false in any casing.
        foreach( Tuple<string, string> x in attributes )
        {
            if( x.Item1 == StringTable.Lookup(303924646) ) SetSourceFileName( x.Item2 );
            if( x.Item1 == StringTable.Lookup(303923799) ) SetLinkedDataSource( PaletteFactory.FindPalette( x.Item2, PaletteFactory.DefaultPalette( ).UniqueIdentifier ) );
            if( x.Item1 == StringTable.Lookup(303923768) ) SetDisplayLabel( x.Item2 );
            if( x.Item1 == StringTable.Lookup(303923719) ) extent = GeographicExtent.FromSerializationString( x.Item2 );
            if( x.Item1 == StringTable.Lookup(303923950) ) SetIsSelectable( bool.Parse( x.Item2 ) );
        }
    }
    public PolygonMapLayer( string name, MapLayer.eProjectMapLayerType type, bool generated, bool visible, float opacity )
        : base( name, type, generated, visible, opacity )
    {
        SetPolygonComponents( new List<PolygonMapLayerComponent>( ) );
    }
    public override IEnumerable<string> SerializationAttributeStrings( )
    {
        List<string> retVal = new List<string>( serializationKeys );
        retVal.AddRange( base.SerializationAttributeStrings( ) );
        return retVal;
    }
    public override IEnumerable<Tuple<string, string>> SerializationAttributes( )
    {
        List<Tuple<string, string>> retVal = new List<Tuple<string, string>>( );
        // Null settings are left out, but the selectable flag is always written as True or False,
        // which bool.Parse reads back.
        if( GetLinkedDataSource( ) != null ) retVal.Add( new Tuple<string, string>( StringTable.Lookup(303923799), GetLinkedDataSource( ).UniqueIdentifier ) );
        if( GetSourceFileName( ) != null ) retVal.Add( new Tuple<string, string>( StringTable.Lookup(303924646), GetSourceFileName( ) ) );
        if( GetDisplayLabel( ) != null ) retVal.Add( new Tuple<string, string>( StringTable.Lookup(303923768), GetDisplayLabel( ) ) );
        if( Extent != null ) retVal.Add( new Tuple<string, string>( StringTable.Lookup(303923719), Extent.ToSerializationString( ) ) );
        retVal.Add( new Tuple<string, string>( StringTable.Lookup(303923950), GetIsSelectable( ).ToString( ) ) );

        retVal.AddRange( base.SerializationAttributes( ) );
        return retVal;
    }
    public string GetSourceFileName( ) { return sourceFileName; }
    public void SetSourceFileName( string val ) { sourceFileName = val; }
    public string GetDisplayLabel( ) { return displayLabel; }
    public void SetDisplayLabel( string val ) { displayLabel = val; }
    public ColorPalette GetLinkedDataSource( ) { return linkedDataSource; }
    public void SetLinkedDataSource( ColorPalette val ) { linkedDataSource = val; }
    public bool GetIsSelectable( ) { return isSelectable; }
    public void SetIsSelectable( bool val ) { isSelectable = val; }
    public override void LoadComponents( )
    {
        SetPolygonComponents( new List<PolygonMapLayerComponent>( ) );
        MapLayerRepository.LoadComponents( WorkspaceManager.Instance.DB, this );
    }
    public void ReplaceComponents( IEnumerable<PolygonMapLayerComponent> val )
    {
        // The list is cleared in place, so anyone holding the list from GetPolygonComponents sees
        // the new contents. A null argument leaves the list empty.
        GetPolygonComponents( ).Clear( );
        if( val != null )
            GetPolygonComponents( ).AddRange( val );
    }
    public override GeographicExtent Extent { get { return extent; } }
    public void SetExtent( GeographicExtent val ) { extent = val; }
    public override IEnumerable<VectorMapLayerComponent> MapLayerComponents
    {
        get
        {
            return GetPolygonComponents( );
        }
    }
    public override object Clone( )
    {
        // If loading or saving throws, the exception is discarded and the clone's source file name
        // is the empty string.
        string savedFileName = string.Empty;
        try
        {
            savedFileName =
                LorroZo.Models.gridded_depth_data.Load( GetSourceFileName( ) ).Save( null );
        }
        catch( Exception )
        {

        }

        // The plain constructor is used here, so the clone skips attribute parsing and the
        // RequiresComponentLoad assignment. The Id is copied across.
        PolygonMapLayer retval = new PolygonMapLayer( this.Name, this.Type, this.IsGenerated, this.IsVisible, this.Opacity ) { 
        Id = this.Id };
        retval.SetLinkedDataSource( this.GetLinkedDataSource( ) );
        retval.SetSourceFileName( savedFileName );
        retval.SetDisplayLabel( this.GetDisplayLabel( ) );
        retval.SetIsSelectable( this.GetIsSelectable( ) );
        retval.SetExtent( this.extent );
        // A null component list stays null; otherwise the list goes through CloneObject.Clone.
        retval.SetPolygonComponents( GetPolygonComponents( ) == null ? null : DevComponents.WPF.Controls.CloneObject.Clone(GetPolygonComponents( )) );
        return retval;
    }
    public List<PolygonMapLayerComponent> GetPolygonComponents( ) { return polygonComponents; }
    public void SetPolygonComponents( List<PolygonMapLayerComponent> val ) { polygonComponents = val; }
}

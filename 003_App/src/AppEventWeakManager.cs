/*
 * Forwards scale-change notifications from the ApplicationEvents singleton to listeners held
 * weakly. Add and remove calls go through the one manager for this type, which is created on first
 * use, and they always use ApplicationEvents.GetInstance() as the source. StartListening and
 * StopListening hook OnScaleChanged into that singleton's scale handler chain, and OnScaleChanged
 * passes each event to DeliverEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;

/// <summary>
/// Weak event manager for the application's scale change notifications.
/// </summary>
internal sealed class AppEventWeakManager : WeakEventManager
{
    #region Constructors

    public AppEventWeakManager()
    {
    }
    #endregion Constructors
    #region Public Methods

    /// <summary>
    /// Returns the current manager, creating it when none exists yet.
    /// </summary>
    private static AppEventWeakManager GetManager( )
    {
        Type type = typeof( AppEventWeakManager );

        // WeakEventManager keeps one manager per type, and SetCurrentManager below makes later
        // calls reuse the same instance.
        AppEventWeakManager manager = ( AppEventWeakManager ) GetCurrentManager( type );

        if( manager == null )
        {
            manager = new AppEventWeakManager( );

            SetCurrentManager( type, manager );
        }

        return manager;
    }

    public static void AddSourceListener( IWeakEventListener listener )
    {
        GetManager( ).ProtectedAddListener( ApplicationEvents.GetInstance( ), listener );
    }

    public static void RemoveSourceListener( IWeakEventListener listener )
    {
        GetManager( ).ProtectedRemoveListener( ApplicationEvents.GetInstance( ), listener );
    }
    #endregion Public Methods

    #region Protected Methods
    protected override void StartListening( object source )
    {
        ApplicationEvents typed_source = ApplicationEvents.GetInstance( );

        typed_source.SetScaleHandler( ( ValueEventHandler ) Delegate.Combine( typed_source.GetScaleHandler( ), new ValueEventHandler( OnScaleChanged ) ) );
    }
    protected override void StopListening( object source )
    {
        ApplicationEvents typed_source = ApplicationEvents.GetInstance( );

        // Delegate.Remove matches by target and method, so a new delegate for OnScaleChanged
        // removes the one that StartListening added.
        typed_source.SetScaleHandler( ( ValueEventHandler ) Delegate.Remove( typed_source.GetScaleHandler( ), new ValueEventHandler( OnScaleChanged ) ) );
    }
    #endregion Protected Methods

    #region Private Methods

    private void OnScaleChanged( object sender, ScaleChangedEventArgs e )
    {
        DeliverEvent( sender, e );
    }
    #endregion Private Methods
}

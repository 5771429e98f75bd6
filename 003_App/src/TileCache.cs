/*
 * Keeps rendered sonar sample tiles in a fixed number of texture slots owned by a
 * SonarImageRenderer. UpdateVisibleRange picks the samples whose time span overlaps the requested
 * range and reads each unmapped one on a background task. When the task finishes, it raises the
 * updated event on the caller's synchronization context. ProcessPending then gives each loaded
 * sample a free slot, or takes the slot of the sample that recentSlots.TakeOldest returns, and
 * uploads the data to the renderer. TryGetSlot looks up a sample's slot and touches it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public sealed class TileCache
{
    private readonly List<SonarSample> samples;
    private readonly RecentItemCache recentSlots;
    private readonly int slotCount;
    private readonly int bytesPerPixel;
    private readonly int tileSize;
    private readonly object slotLock = new object();

    private readonly object pendingLock = new object();
    private readonly Dictionary<SonarSample, byte[]> pendingData;
    private readonly SonarImageRenderer renderer;
    private int upperLevel = int.MaxValue;
    private int lowerLevel = int.MinValue;
    private bool showDry;
    private bool highlightMode;
    private LinkedList<int> freeSlots;
    private Dictionary<SonarSample, int> slotMap;
    private SonarFile sonarFile;
    private CacheUpdatedHandler updated;

    public TileCache( SonarFile file, int size, int tile_size, int bytes_per_pixel, List<SonarSample> captions, SonarImageRenderer manager )
    {
        sonarFile = file;
        slotCount = size;
        bytesPerPixel = bytes_per_pixel;
        tileSize = tile_size;
        renderer = manager;

        freeSlots = new LinkedList<int>( );

        // Every slot starts free, so a size of 4 gives 0, 1, 2, 3.
        for( int i = 0; i < size; i++ )
        {
            freeSlots.AddLast( i );
        }

        recentSlots = new RecentItemCache( );

        // create texture cache
        CreateTextureCache( );

        pendingData = new Dictionary<SonarSample, byte[]>( );

        samples = captions;
    }
    private Dictionary<SonarSample, int> GetSlotMap( )
    {
        return slotMap ?? ( slotMap = new Dictionary<SonarSample, int>( ) );
    }
    public void AddUpdatedListener( CacheUpdatedHandler value )
    {
        // This is a lock-free add. If another thread changes updated between the read and the
        // CompareExchange, the returned value differs from assumed and the combine is retried on
        // that newer value.
        CacheUpdatedHandler tmp = updated;
        CacheUpdatedHandler assumed;

        do
        {
            assumed = tmp;
            var newValue = (CacheUpdatedHandler) Delegate.Combine(assumed, value);
            tmp = Interlocked.CompareExchange(ref updated, newValue, assumed);
        } while (tmp != assumed);
    }
    public void RemoveUpdatedListener( CacheUpdatedHandler val )
    {
        CacheUpdatedHandler tmp = updated;
        CacheUpdatedHandler assumed;

        do
        {
            assumed = tmp;
            var newValue = (CacheUpdatedHandler) Delegate.Remove(assumed, val);
            tmp = Interlocked.CompareExchange(ref updated, newValue, assumed);
        } while (tmp != assumed);
    }
    private void CreateTextureCache( )
    {
        renderer.InitializePipeline( slotCount, tileSize, bytesPerPixel );
    }
    internal void UpdateVisibleRange( int lower_level, int upper_level, bool highlight, bool show_dry )
    {
        // Tiles are rendered with these two modes, so changing either one drops every slot
        // assignment, and the loop below loads the samples again.
        if( highlight != highlightMode || show_dry != showDry )
        {
            ResetSlots( );
        }
        highlightMode = highlight;
        showDry = show_dry;
        lowerLevel = lower_level;
        upperLevel = upper_level;
        List<SonarSample> captions_to_get = new List<SonarSample>( );
        // This is an overlap test: with lower 100 and upper 200, a sample from 150 to 300 is taken
        // and one from 50 to 99 is not.
        foreach( var x in samples.Where(c => c.StartTime <= upper_level && c.EndTime >= lower_level))
        {
            if( !GetSlotMap( ).ContainsKey( x ) )
            {
                lock( pendingLock )
                {
                    // A null entry marks a load in flight, so a sample that is already pending is
                    // not loaded twice.
                    if( !pendingData.ContainsKey( x ) )
                        pendingData[x] = null;
                    else
                        continue;
                }

                captions_to_get.Add(x);

                // FromCurrentSynchronizationContext throws when the calling thread has no
                // synchronization context, so this method must be called from a thread that has
                // one, such as the UI thread.
                Task.Factory.StartNew(() =>
                {
                    LoadCaption(x);
                }).ContinueWith(a =>
                {
                    if (updated != null)
                    {
                        // The test uses the range captured by this call, not the fields, which a
                        // later call may have changed.
                        if (x.StartTime <= upper_level && x.EndTime >= lower_level)
                        {
                            updated(this, new EventArgs());
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }
    public void ResetSlots( )
    {
        lock( slotLock )
        {
            GetSlotMap( ).Clear( );

            recentSlots.Clear2( );

            freeSlots = new LinkedList<int>( );
            for( int i = 0; i < slotCount; i++ )
            {
                freeSlots.AddLast( i );
            }
        }
    }
    public bool TryGetSlot( SonarSample caption, out float u1, out float u2, out int index )
    {
        lock( slotLock )
        {
            if( GetSlotMap( ).TryGetValue( caption, out index ) )
            {
                recentSlots.Touch( caption );
                u1 = 1.0f;
                // u2 is the sample's RecordCount divided by bytes per pixel.
                u2 = ( float ) caption.RecordCount / ( float ) bytesPerPixel;

                return true;
            }

            u1 = 0.0f;
            u2 = 0.0f;
            index = -1;

            return false;
        }
    }
    private void LoadCaption( SonarSample caption )
    {
        byte[] bytes = ReadCaptionData( caption );
        lock( pendingLock )
        {
            // ReadCaptionData returns null when no reader is found. The entry then stays null,
            // ProcessPending skips it, and because it is still pending it is never requested
            // again.
            pendingData[caption] = bytes;
        }
    }
    internal bool ProcessPending( )
    {
        bool caption_added = false;
        lock( pendingLock )
        {
            List<SonarSample> to_remove = new List<SonarSample>();

            foreach (var x in pendingData)
            {
                // Entries that already have a slot or are still null are left in pendingData; only
                // entries given a slot here are removed.
                if (GetSlotMap().ContainsKey(x.Key) || x.Value == null)
                {
                    if (!GetSlotMap().ContainsKey(x.Key))
                        continue;
                }
                else
                {
                    int index;

                    if( freeSlots.Count > 0 )
                    {
                        index = freeSlots.First.Value;

                        freeSlots.RemoveFirst( );
                    }
                    else
                    {
                        // With no free slot left, the sample that TakeOldest returns gives up its
                        // slot. If that sample has no entry in the map, an exception is thrown.
                        var caption = recentSlots.TakeOldest( true );
                        if( !GetSlotMap( ).TryGetValue( caption, out index ) )
                        {
                            throw new Exception( StringTable.Lookup( 303895648 ) );
                        }

                        // This is the only place where both locks are held, always with
                        // pendingLock taken first; every other method takes just one of the two.
                        lock( slotLock )
                        {
                            GetSlotMap( ).Remove( caption );
                        }
                    }

                    recentSlots.Touch(x.Key);
                    lock( slotLock )
                    {
                        GetSlotMap( )[x.Key] = index;
                        // Keys are removed after the loop because changing a Dictionary while
                        // enumerating it throws.
                        to_remove.Add(x.Key);
                    }

                    renderer.ProcessSamples( x.Value, tileSize, bytesPerPixel, index, highlightMode, showDry );
                    caption_added = true;
                }
            }

            foreach( SonarSample caption in to_remove )
            {
                pendingData.Remove( caption );
            }

        }
        return caption_added;
    }
    private byte[] ReadCaptionData( SonarSample caption )
    {
        var png = FileLocator.OpenReader( caption.FileName, sonarFile.FullFilename );
        return png?.ReadBlock( caption, tileSize, bytesPerPixel );
    }
    public delegate void CacheUpdatedHandler( object sender, EventArgs e );
}

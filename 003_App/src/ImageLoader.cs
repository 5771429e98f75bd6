/*
 * Loads bitmap images for image holders off the UI thread and hands each finished bitmap back
 * through the target element's dispatcher. AddItems queues the holders that have no image yet.
 * EnqueueImages moves them into a concurrent queue and starts a worker only when none is running,
 * and ProcessQueue drains that queue, loading each file. RemoveItems instead loads its holders
 * directly on the calling thread, and Clear empties the queue without loading anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

public sealed class ImageLoader : IItemCollection
{
    internal ImageLoader( FrameworkElement element, int background_thread_count )
    {
        targetElement = element;
    }
    /*
     *  Queues the images that have no image source yet, ready to be loaded
     *  by the background worker
     */
    public void AddItems( IEnumerable<ImageHolderBase> descendent_overlays )
    {
        ThreadPool.QueueUserWorkItem(EnqueueImages, new List<ImageHolderBase>(descendent_overlays.Where(a => a.ImageSource == null)));
    }

    public void Clear( )
    {
        ImageHolderBase image;
        while( pendingImages.TryDequeue( out image ) )

        {
        }
    }
    /*
     *  Creates the image sources immediately (blocking - so remember to call this asynchronously 
     *  if necessary )
     * */
    public void RemoveItems( IEnumerable<ImageHolderBase> listener )
    {
        foreach( ImageHolderBase image in listener )
        {
            LoadImage( image );
        }
    }
    private readonly ConcurrentQueue<ImageHolderBase> pendingImages = new ConcurrentQueue<ImageHolderBase>();
    private int workerCount;
    private readonly FrameworkElement targetElement;


    private void EnqueueImages( object state )
    {
        foreach( ImageHolderBase image in state as List<ImageHolderBase> )
        {
            pendingImages.Enqueue( image );
        }

        // Only the caller that moves workerCount from 0 to 1 starts a worker, so at most one
        // ProcessQueue drains the queue at a time.
        if( !pendingImages.IsEmpty && Interlocked.CompareExchange( ref workerCount, 1, 0 ) == 0 )
        {
            ThreadPool.QueueUserWorkItem( ProcessQueue );
        }
    }
    private void ProcessQueue( object state )
    {
        ImageHolderBase value;
        while( pendingImages.TryDequeue( out value ) )
        {
            LoadImage( value );
        }
        Interlocked.Decrement( ref workerCount );
        // Checking again after the decrement picks up items that were enqueued while this worker
        // still counted as running, because EnqueueImages did not start a worker for them.
        if( !pendingImages.IsEmpty && Interlocked.CompareExchange( ref workerCount, 1, 0 ) == 0 )
        {
            ThreadPool.QueueUserWorkItem( ProcessQueue );
        }
    }
    private bool LoadImage( ImageHolderBase current_image )
    {
        string file = null;
        try
        {
            file = Uri.UnescapeDataString(current_image.GetSourceUri().AbsolutePath);

            // A missing file loads nothing, and the method still returns true.
            if (File.Exists(file))
            {
                BitmapImage bm = new BitmapImage();

                bm.BeginInit();
                bm.UriSource = current_image.GetSourceUri();
                bm.CacheOption = BitmapCacheOption.OnLoad;
                bm.EndInit();
                // OnLoad reads the whole file during EndInit, and freezing lets the bitmap created
                // on this pool thread be used on the UI thread.
                bm.Freeze();

                targetElement.Dispatcher.BeginInvoke(new Action<ImageHolderBase>(current_listener =>
                {
                    current_listener.SetImageSource(bm);
                }), System.Windows.Threading.DispatcherPriority.Background, current_image);
            }

            return true;
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
            return false;
        }
    }
}

/*
 * Represents a map tile at x, y and zoom that holds a source URI and a bitmap, and raises an event
 * each time the bitmap is assigned. Handlers are added and removed without locks through a
 * compare-and-swap loop. The URI and the image are set independently, and two holders match when
 * their coordinates agree and their URIs compare equal as strings.
 */
using System;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public abstract class ImageHolderBase : MapTile4
{
    private EventHandler<EventArgs> imageSourceChanged;

    private Uri sourceUri;

    private BitmapImage imageSource;

    protected ImageHolderBase(int tileX, int tileY, int zoomLevel)
        : base(tileX, tileY, zoomLevel)
    {
    }

    public void AddImageSourceChanged(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> eventHandler = imageSourceChanged;
        EventHandler<EventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Combine(eventHandler2, handler);
            // CompareExchange returns the delegate it found, and the loop retries until that
            // equals the snapshot, so no concurrent handler change is lost.
            eventHandler = Interlocked.CompareExchange(ref imageSourceChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public void RemoveImageSourceChanged(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> eventHandler = imageSourceChanged;
        EventHandler<EventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref imageSourceChanged, value, eventHandler2);
        }
        while ((object)eventHandler != eventHandler2);
    }

    public Uri GetSourceUri()
    {
        return sourceUri;
    }

    public void SetSourceUri(Uri uri)
    {
        sourceUri = uri;
    }

    public BitmapImage ImageSource
    {
        get
        {
            return imageSource;
        }
        private set
        {
            // The event fires on every assignment, including the same value or null.
            imageSource = value;
            OnImageSourceChanged();
        }
    }

    public void SetImageSource(ImageSource source)
    {
        // Any source that is not a BitmapImage is stored as null, and the event is still raised.
        ImageSource = source as BitmapImage;
    }

    public virtual bool HasSameSource(ImageHolderBase other)
    {
        if (TileX == other.TileX && TileY == other.TileY && ZoomLevel == other.ZoomLevel)
        {
            // Two null URIs compare equal. A null other throws on the coordinate check before
            // reaching this line.
            return GetSourceUri()?.ToString() == other?.GetSourceUri()?.ToString();
        }
        return false;
    }

    protected virtual void OnImageSourceChanged()
    {
        imageSourceChanged?.Invoke(this, EventArgs.Empty);
    }
}

/*
 * Base for handlers of NMEA lines: it subscribes to a SerialLineReader, turns each received line
 * into a MeasurementSummary through SentenceFilterHelper using the current sentence filter, and
 * passes that result to HandleSentence.
 */
using System.Collections.Generic;

public abstract class NmeaSentenceListener
{
    protected abstract void HandleSentence(MeasurementSummary value);
    internal NmeaSentenceListener( SerialLineReader sensor, IEnumerable<NMEA.SentenceIdentifiers> sentence_identifiers, int cache_size)
    {
        // The cache_size argument is stored as the channel index here, and AttachSource stores it
        // again when a sensor is given.
        SetChannelIndex(cache_size);
        SetSentenceFilter(sentence_identifiers);
        if (sensor != null)
        {
            AttachSource(sensor, cache_size);
        }
    }
    protected int GetChannelIndex() { return channelIndex; }
    private void SetChannelIndex( int val ) { channelIndex = val; }
    private int channelIndex;
    public SerialLineReader GetSource() { return source; }
    protected void SetSource( SerialLineReader val ) { source = val; }
    private SerialLineReader source;
    private HashSet<NMEA.SentenceIdentifiers> sentenceFilter;
    
    public void SetSentenceFilter( IEnumerable<NMEA.SentenceIdentifiers> sentenceIdentifiers )
    {
        // The identifiers are copied into a set, so duplicates collapse and later changes to the
        // argument have no effect.
        sentenceFilter = new HashSet<NMEA.SentenceIdentifiers>( sentenceIdentifiers );
    }
    
    public void AttachSource( SerialLineReader reader, int channel_index )
    {
        SetChannelIndex( channel_index );
        // The old reader is unsubscribed first, and passing null detaches without attaching a new
        // reader.
        if( GetSource( ) != null )
            GetSource( ).LineReceived -= new SerialLineReader.LineReceivedHandler( OnLineReceived );
        SetSource( reader );
        if( GetSource( ) != null )
            GetSource( ).LineReceived += new SerialLineReader.LineReceivedHandler( OnLineReceived );
    }
    
    void OnLineReceived( string line )
    {
        HandleSentence(SentenceFilterHelper.ExtractTimeLatLonDepth( line, sentenceFilter )
        );
    }
}

/*
 * Turns DPT and DBT depth sentences into throttled scale-change events. The base listener passes
 * each measurement summary to HandleSentence. Usable depths go to FireDataReceived, which
 * publishes only on a changed value or after a second. Publishing raises the handler on a
 * background task after a delay tied to the channel index.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NMEA;

public sealed class DepthSentenceHandler : NmeaSentenceListener, ILiveTrackHolder
{
    private ValueEventHandler _handler;

    public static List<SentenceIdentifiers> SupportedSentences = new List<SentenceIdentifiers>
    {
        SentenceIdentifiers.DPT, SentenceIdentifiers.DBT
    };

    /// <summary>
    /// Starts an hour in the past so the first reading always passes the one-second check.
    /// </summary>
    private DateTimeOffset _lastUpdate = DateTimeOffset.Now - new TimeSpan(1, 0, 0);
    private double _lastHeight = -1;

    public DepthSentenceHandler(SerialLineReader reader = null, int averageCount = 0)
        : base(reader, SupportedSentences, averageCount) { }

    public ValueEventHandler GetHandler()
    {
        return _handler;
    }

    public void SetHandler(ValueEventHandler handler)
    {
        _handler = handler;
    }

    private void FireDataReceived(double h)
    {
        // publish when the value changes, or again once a second has passed
        if (h != _lastHeight || (DateTimeOffset.Now - _lastUpdate).TotalMilliseconds >= 1000)
        {
            _lastHeight = h;
            _lastUpdate = DateTimeOffset.Now;
            Task.Factory.StartNew(async () =>
            {
                var args = new ScaleChangedEventArgs();
                args.SetScaleFactor(h);
                await TaskHelper.Delay(GetChannelIndex(), default(CancellationToken));
                // The handler is read only after the delay, so one set in the meantime receives
                // the event.
                GetHandler()?.Invoke(this, args);
            });
        }
    }

    protected override void HandleSentence(MeasurementSummary e)
    {
        // Summaries whose endDepth equals -999 are dropped and publish nothing.
        if (e.endDepth != -999)
            FireDataReceived(e.endDepth);
    }
}

/*
 * Turns summaries of accepted NMEA sentences into two kinds of events. HandleSentence keeps the
 * meanDepth value as the heading, uses minDepth and maxDepth as latitude and longitude, and uses
 * startDepth as the depth. A heading change raises the selected handler with that value. A
 * position is shifted by the X and Y offsets along the heading when one is known, and raises the
 * changed handler only if it moved or a second has passed. Both events are raised from tasks after
 * a TaskHelper.Delay of GetChannelIndex(), so they arrive after HandleSentence returns.
 */
using LorroZo.Core.Geo.Geometry;
using LorroZo.Core.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public sealed class GpsPositionTracker : NmeaSentenceListener, IHandlerStore
{
    private DeviceEventHandler fChangedHandler;

    private ViewEventHandler fSelectedHandler;

    /// <summary>
    /// Shared by every instance and passed to the base constructor as the sentence types to accept.
    /// </summary>
    public static List<NMEA.SentenceIdentifiers> AcceptedSentences;

    private double fOffsetX;

    private double fOffsetY;

    private double fdbOldLatitude;

    private double fdbOldLongitude;

    /// <summary>
    /// Time of the last emitted position; starting at MinValue makes the first fix pass the
    /// one-second test.
    /// </summary>
    private System.DateTimeOffset fLastTimeOfMosaic = System.DateTimeOffset.MinValue;

    /// <summary>
    /// double.MinValue means no heading has been received yet, so positions are used without the
    /// offset.
    /// </summary>
    private double fdbTrueHeading = double.MinValue;

    static GpsPositionTracker()
    {
        AcceptedSentences = new List<NMEA.SentenceIdentifiers>
        {
            NMEA.SentenceIdentifiers.GPGGA,
            NMEA.SentenceIdentifiers.RMC,
            NMEA.SentenceIdentifiers.GGA,
            NMEA.SentenceIdentifiers.DVL,
            NMEA.SentenceIdentifiers.DBT,
            NMEA.SentenceIdentifiers.DPT,
            NMEA.SentenceIdentifiers.GPS
        };
    }

    public GpsPositionTracker(SerialLineReader gpS_NMEAInterpreter = null, int iNumberOfNMEASentencesPerTriggerEvent = 0) : base(gpS_NMEAInterpreter, AcceptedSentences, iNumberOfNMEASentencesPerTriggerEvent)
    {
        // Set default values
        SetOffsetX(0);
        SetOffsetY(0);
    }

    public DeviceEventHandler GetChangedHandler()
    {
        return fChangedHandler;
    }

    public void SetChangedHandler(DeviceEventHandler value)
    {
        fChangedHandler = value;
    }

    public ViewEventHandler GetSelectedHandler()
    {
        return fSelectedHandler;
    }

    public void SetSelectedHandler(ViewEventHandler value)
    {
        fSelectedHandler = value;
    }

    public double GetOffsetX()
    {
        return fOffsetX;
    }

    public void SetOffsetX(double value)
    {
        fOffsetX = value;
    }

    public double GetOffsetY()
    {
        return fOffsetY;
    }

    public void SetOffsetY(double value)
    {
        fOffsetY = value;
    }

    private void CreateGpsRenderingOverlay(double latitude, double longitude, System.DateTimeOffset dtTimeOf, double depth)
    {
        // Offsets are divided by 100 before use, so an offset of 150 passes 1.5; the heading is
        // converted from degrees to radians.
        Point point = fdbTrueHeading == double.MinValue ?
            new Point(latitude, longitude) :
            TransducerOffsetCalculator.OffsetPoint(new Point(latitude, longitude), (float)GetOffsetX() / 100f, (float)GetOffsetY() / 100f, MathUtils.to_radians(fdbTrueHeading));
        // Example: the same point 0.4 s after the last emission is dropped, and at 1.0 s it is
        // raised again; any change in either coordinate is raised at once.
        if (point.Latitude != fdbOldLatitude || point.Longitude != fdbOldLongitude || (dtTimeOf - fLastTimeOfMosaic).TotalMilliseconds >= 1000.0)
        {
            fdbOldLatitude = point.Latitude;
            fdbOldLongitude = point.Longitude;
            fLastTimeOfMosaic = dtTimeOf;
            // The task reads the shared fields when it runs, not their values at scheduling time;
            // only depth is captured.
            Task.Factory.StartNew(new Func<Task>(async () =>
            {
                DeviceArgs deviceArgs = new DeviceArgs();
                deviceArgs.SetHasFix(true);
                deviceArgs.Time = fLastTimeOfMosaic;
                deviceArgs.SetLongitude(fdbOldLongitude);
                deviceArgs.SetLatitude(fdbOldLatitude);
                deviceArgs.SetDepth(depth);
                await TaskHelper.Delay(GetChannelIndex(), default(CancellationToken));
                GetChangedHandler()?.Invoke(this, deviceArgs);
            }));
        }
    }

    private void Setdbtrueheading(double dbParam)
    {
        if (dbParam != fdbTrueHeading)
        {
            fdbTrueHeading = dbParam;
            Task.Factory.StartNew(new Func<Task>(GeneratePosition));
        }
    }

    protected override void HandleSentence(MeasurementSummary summary)
    {
        // -999.0 marks a missing value in each summary field checked here.
        if (summary.meanDepth != -999.0)
        {
            Setdbtrueheading(summary.meanDepth);
        }
        if (summary.minDepth != -999.0 && summary.maxDepth != -999.0)
        {
            CreateGpsRenderingOverlay(summary.minDepth, summary.maxDepth, (summary.measuredAt.HasValue ? summary.measuredAt.Value : System.DateTimeOffset.Now),
                (summary.startDepth == -999.0 ? 0.0 : summary.startDepth));
        }
    }

    private async Task GeneratePosition()
    {
        DepthChangedEventArgs depthChangedEventArgs = new DepthChangedEventArgs();
        depthChangedEventArgs.SetDepth(fdbTrueHeading);
        await TaskHelper.Delay(GetChannelIndex(), default(CancellationToken));
        GetSelectedHandler()?.Invoke(this, depthChangedEventArgs);
    }
}

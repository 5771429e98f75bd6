// Stands in for the NMEA library's SentenceIdentifiers (the library is not served by any package
// registry): the sentence kinds the App names, each under the name its callers use.
namespace NMEA
{
    public enum SentenceIdentifiers
    {
        DBT,
        DPT,
        DVL,
        GGA,
        GPGGA,
        GPS,
        RMC,
        DepthBelowTransducer,
        Log,
        GPXLocationWaypoint,
        GPXTrackPoint,
        MapsourceWaypointProprietary,
    }
}

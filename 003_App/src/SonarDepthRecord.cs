/*
 * Parses one binary sonar depth record of a known byte length from a BinaryReader. A 16-bit flag
 * word says which fields follow. Depth and waterline are converted from feet to centimetres,
 * position comes from Mercator coordinates, and a trailing length-prefixed payload is kept as raw
 * bytes. Every rejected case marks the record invalid and skips the rest of the record, so the
 * reader ends at the record's start plus its length. A static previous-time value links
 * consecutive records so that jumps in time can be rejected.
 */
using System;
using LorroZo.Core.Utils;

internal sealed class SonarDepthRecord
{
    private readonly float verticalOffset;
    private readonly byte[] payload;
    private readonly float depth;
    private readonly double longitude;
    private readonly double latitude;
    private readonly float waterlineCm;
    private readonly RecordFlags flags;
    private readonly float speed;
    private readonly float northOffset;
    private readonly int timeOfDayMs;
    private readonly float eastOffset;
    private readonly float track;
    private readonly bool isValid;
    private readonly float pitch;
    private readonly float roll;
    private long streamStart;
    private int payloadLength;
    private int consumedBytes;
    private bool hasCoordinates;
    /// <summary>
    /// Because this field is static, the time-jump check spans every record parsed in the process,
    /// not just the records of one stream.
    /// </summary>
    private static int lastTime = -1;

    /// <summary>
    /// The length counts the whole record from the current position, including the two flag bytes.
    /// </summary>
    internal SonarDepthRecord( System.IO.BinaryReader reader, int length )
    {
        isValid = true;
        SetStreamStart( reader.BaseStream.Position );

        flags = ( RecordFlags ) ( short ) reader.ReadUInt16( );

        // These are for old data
        if( HasFlag( RecordFlags.OLD_DATA ) || HasFlag( RecordFlags.DVL_DATA ) || HasFlag( RecordFlags.HEMI_DATA ) )
        {
            // Only the two flag bytes have been read at this point, so length - 2 skips the rest
            // of the record.
            reader.ReadBytes( length - 2 );
            isValid = false;
            return;
        }

        // Without POINT, neither waterline nor depth is read. Depth stays 0, passes the range
        // check below, and parsing continues with the record already marked invalid.
        waterlineCm = HasFlag( RecordFlags.POINT ) ? UnitsConversion.feet_to_cm( reader.ReadSingle( ) ) : 0;

        // Get depth information
        if( HasFlag( RecordFlags.POINT ) )
            depth = UnitsConversion.feet_to_cm( reader.ReadSingle( ) );
        else
            isValid = false;

        // Verify that the depth is valid, otherwise skip the rest of the record
        if( depth < 0 || depth > 500000 )
        {
            isValid = false;
            // A depth over 500000 cm, which is 5 km, is rejected and the rest of the record is
            // skipped. With a length of 60 and 10 bytes read since the start (flags plus two
            // floats), 50 bytes are skipped.
            reader.ReadBytes( length - ( int ) ( reader.BaseStream.Position - GetStreamStart( ) ) );
            return;
        }

        // Get pitch and roll
        roll = HasFlag( RecordFlags.ROLL ) ? reader.ReadSingle( ) : 0;
        pitch = HasFlag( RecordFlags.PITCH ) ? reader.ReadSingle( ) : 0;

        if( HasFlag( RecordFlags.POSITION ) )
        {
            // The first value read goes through YToLatitude and is stored as latitude, and the
            // second goes through XToLongitude; getters return these fields as stored.
            latitude = MercatorConverter.YToLatitude( reader.ReadInt32( ) );
            longitude = MercatorConverter.XToLongitude( reader.ReadInt32( ) );
            SetHasCoordinates( true );
        }
        else SetHasCoordinates( false );

        // This check also runs without POSITION, in which case it tests the default coordinates 0,
        // 0.
        if( !LorroZo.Core.Geo.Geometry.Point.CoordinatesWithinRange( latitude, longitude ) )
        {
            isValid = false;
            reader.ReadBytes( length - ( int ) ( reader.BaseStream.Position - GetStreamStart( ) ) );
            return;
        }

        northOffset = HasFlag( RecordFlags.POINT ) ? reader.ReadSingle( ) : 0;
        eastOffset = HasFlag( RecordFlags.POINT ) ? reader.ReadSingle( ) : 0;

        if( HasFlag( RecordFlags.POSITION ) && HasFlag( RecordFlags.VALID_AGPS ) )
        {
            reader.ReadSingle( );
        }

        if( HasFlag( RecordFlags.POINT ) )
        {
            timeOfDayMs = reader.ReadInt32( );

            // lastTime is the previous record's time, shared across records; -1 means none, after
            // which the 60 s jump check starts again from this record.
            if( lastTime == -1 )
                lastTime = timeOfDayMs;
            else
            {
                // The jump check comes before the range check below, so a time outside the day
                // still becomes lastTime when its jump is small.
                if( Math.Abs( timeOfDayMs - lastTime ) > 60000 )
                {
                    isValid = false;
                    reader.ReadBytes( length - ( int ) ( reader.BaseStream.Position - GetStreamStart( ) ) );
                    lastTime = -1;
                    return;
                }
                else
                    lastTime = timeOfDayMs;
            }

            // 86400000 ms is 24 hours.
            if( timeOfDayMs < 0 || timeOfDayMs > 86400000 )
            {
                isValid = false;
                reader.ReadBytes( length - ( int ) ( reader.BaseStream.Position - GetStreamStart( ) ) );
                return;
            }
        }
        else
            isValid = false;

        speed = HasFlag( RecordFlags.POSITION ) ? reader.ReadSingle( ) : 0;
        track = HasFlag( RecordFlags.POSITION ) ? reader.ReadSingle( ) : 0;
        verticalOffset = HasFlag( RecordFlags.POSITION ) ? reader.ReadSingle( ) : 0;
        // The payload length is read whatever the flags are.
        SetPayloadLength( reader.ReadInt16( ) );

        SetConsumedBytes( ( int ) ( reader.BaseStream.Position - GetStreamStart( ) ) );

        // A payload length outside 1 to 10000 is not trusted: everything left in the record is
        // skipped, the payload stays null and the record is invalid.
        if( GetPayloadLength( ) <= 0 || GetPayloadLength( ) > 10000 )
        {
            SetPayloadLength( length - GetConsumedBytes( ) );
            reader.ReadBytes( GetPayloadLength( ) );
            isValid = false;
            return;
        }

        // The payload length is clamped to what remains: a record of length 100 with 60 bytes
        // consumed limits a stored 50 to 40.
        SetPayloadLength( Math.Min( GetPayloadLength( ), length - GetConsumedBytes( ) ) );

        payload = reader.ReadBytes( GetPayloadLength( ) );

        int tmp = ( int ) ( reader.BaseStream.Position - GetStreamStart( ) );

        // This skips any trailing bytes, and after a clamp the count is zero. If the fields read
        // ran past the length, the count is negative and ReadBytes throws.
        reader.ReadBytes( length - tmp );
    }
    public static System.Collections.Generic.Dictionary<ushort, int> SentenceCodeMap = new System.Collections.Generic.Dictionary<ushort, int>();

    public long GetStreamStart( ) { return streamStart; }
    private void SetStreamStart( long val ) { streamStart = val; }

    public int GetPayloadLength( ) { return payloadLength; }
    private void SetPayloadLength( int val ) { payloadLength = val; }

    public int GetConsumedBytes( ) { return consumedBytes; }
    private void SetConsumedBytes( int val ) { consumedBytes = val; }

    public bool GetHasCoordinates( ) { return hasCoordinates; }
    private void SetHasCoordinates( bool val ) { hasCoordinates = val; }

    internal bool HasFlag( RecordFlags flag )
    {
        // Returns true when any bit of flag is set.
        return ( flags & flag ) != 0;
    }

    /// <summary>
    /// Always returns 0.
    /// </summary>
    public short Channel { get { return 0; } }

    public bool IsValid( ) { return isValid; }

    public float GetRoll( ) { return roll; }

    public float GetPitch( ) { return pitch; }

    public float GetWaterlineCm( ) { return waterlineCm; }

    public double Depth { get { return depth; } }

    public float GetNorthOffset( ) { return northOffset; }

    public float GetEastOffset( ) { return eastOffset; }

    public int GetTimeOfDayMs( ) { return timeOfDayMs; }

    public double GetLatitude( ) { return latitude; }

    public double GetLongitude( ) { return longitude; }

    public float Speed { get { return speed; } }

    public float Track { get { return track; } }

    public float GetVerticalOffset( ) { return verticalOffset; }

    public byte[] GetPayload( ) { return payload; }
}

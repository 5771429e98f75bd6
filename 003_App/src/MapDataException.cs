/*
 * Base exception for map data errors; it carries only a message.
 */
using System;

public class MapDataException : Exception
{
    public MapDataException(string message) : base(message)
    {
    }
}

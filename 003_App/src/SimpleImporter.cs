// A plain stand-in for the reader of a sounder's own log files (several extensions, and the
// sounder logs HumminbirdFormat hands on): no source defines that format or writes such a file, so
// nothing is decoded here. The members are only those its callers use.
using System;
using System.Collections.Generic;
using LorroZo.Models;

internal sealed class SimpleImporter : ISounderProfileReader
{
    public List<TrackFileItem> ReadProfiles(string path, string name, GPSSounderProfile profile)
    {
        throw new NotSupportedException("the sounder log format is defined nowhere in the sources");
    }
}

// A plain stand-in for the reader of the position files ImporterFactory maps to it: no source
// defines that format or writes such a file, so nothing is decoded here. The members are only
// those its callers use.
using System;
using System.Collections.Generic;
using LorroZo.Models;

internal sealed class PositionImporter : ISounderProfileReader
{
    public List<TrackFileItem> ReadProfiles(string path, string name, GPSSounderProfile profile)
    {
        throw new NotSupportedException("the position file format is defined nowhere in the sources");
    }
}

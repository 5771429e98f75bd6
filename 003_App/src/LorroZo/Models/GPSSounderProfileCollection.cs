using System;
using System.Collections.Generic;

namespace LorroZo.Models
{
    /// <summary>
    /// The saved equipment profiles, in the order the user made them; the default profile is
    /// stored as an index into this list.
    /// </summary>
    [Serializable]
    public class GPSSounderProfileCollection : List<GPSSounderProfile>
    {
    }
}

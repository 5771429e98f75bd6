/*
 * Event handler signature for track changes, taking a sender and plain EventArgs.
 */
using System;

namespace LorroZo.Models
{
    public delegate void TrackChanged(object sender, EventArgs args);
}

using System;

namespace App.Commands
{
    /// <summary>
    /// A press, move or release of the mouse on a map, at longitude X and latitude Y; LeftButton is
    /// whether the left button is down for a move, and is set for a press and a release, which only
    /// the left button makes.
    /// </summary>
    public sealed class PlotterMouseEventArgs : EventArgs
    {
        public PlotterMouseEventArgs(ViewportEventArgs args, bool leftButton)
        {
            CustomXAxis = args.position.X;
            CustomYAxis = args.position.Y;
            LeftButton = leftButton;
        }

        public double CustomXAxis { get; }

        public double CustomYAxis { get; }

        public bool LeftButton { get; }
    }
}

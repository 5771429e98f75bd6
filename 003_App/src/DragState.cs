/*
 * Mutable holder for a drag's target item, its start and end points and its anchor coordinates.
 */
using System.Windows;

public sealed class DragState
{
    public MapItem target;
    public Point startPoint;
    public Point endPoint;
    public double anchorX;
    public double anchorY;
}

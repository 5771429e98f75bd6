using System.Windows;

namespace App.Commands
{
    /// <summary>
    /// A drawing that can be calibrated: the calibrate tool asks it which image pixel lies under a
    /// screen point.
    /// </summary>
    public interface CalibrationPoint2
    {
        Point? MapToImagePoint(Point point);
    }
}

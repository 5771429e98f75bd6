// Stands in for the 3-D view's waypoint item (the 3-D renderer is not rebuilt): it places an
// empty visual at the waypoint's grid cell, on the depth surface, and holds its status; the
// marker geometry itself is not drawn.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using LorroZo.Models;
using Views;

public sealed class MapItem : ViewModelBase2
{
    public enum WaypointStatus { Normal, MouseOver, Dragging }

    private readonly WaypointLayer3D _layer;
    private readonly TranslateTransform3D _position = new TranslateTransform3D();
    private double _originalZValue;

    public MapItem(WaypointLayer3D layer, WaypointViewModel waypoint)
    {
        _layer = layer;
        Waypoint = waypoint;
        ScaleTransform = new ScaleTransform3D(0, 0, 0);
        ZScaleTranslateTransform = new TranslateTransform3D();
        Transform3DGroup transforms = new Transform3DGroup();
        transforms.Children.Add(ScaleTransform);
        transforms.Children.Add(_position);
        transforms.Children.Add(ZScaleTranslateTransform);
        Model3D = new ModelVisual3D { Transform = transforms };
        Refresh();
    }

    public WaypointViewModel Waypoint { get; }

    public ModelVisual3D Model3D { get; }

    public ScaleTransform3D ScaleTransform { get; }

    public TranslateTransform3D ZScaleTranslateTransform { get; }

    public WaypointStatus Status { get; private set; }

    public double X { get; private set; }

    public double Y { get; private set; }

    /// <summary>The surface z under the waypoint, as the mesh has it; 0 off the grid's data.</summary>
    public double OriginalZValue
    {
        get { return _originalZValue; }
        private set
        {
            _originalZValue = value;
            OnPropertyChanged(nameof(OriginalZValue));
        }
    }

    public double Scale
    {
        set
        {
            ScaleTransform.ScaleX = value;
            ScaleTransform.ScaleY = value;
            ScaleTransform.ScaleZ = value;
        }
    }

    /// <summary>
    /// Moves the item to the waypoint's grid cell and the surface z there, with the same cell
    /// conversion as the mesh.
    /// </summary>
    public void Refresh()
    {
        DepthModelViewModel view = _layer.ViewModel3D;
        X = view.ToScreenX(Waypoint.Model.Longitude);
        Y = view.ToScreenY(Waypoint.Model.Latitude);
        gridded_depth_data grid = view.Model.DepthGrid;
        double z = 0;
        int column = (int)X, row = (int)Y;
        if (grid != null && column >= 0 && row >= 0 && column < grid.Width && row < grid.Height)
        {
            int cell = grid.depth_grid[column, row];
            if (cell == 2147483646)
            {
                z = Math.Min(0f, grid.min_populated_z) / -100d;
            }
            else if (cell != int.MaxValue)
            {
                z = DepthConverter.convert(cell) / 100d * (-1);
            }
        }
        _position.OffsetX = X;
        _position.OffsetY = Y;
        _position.OffsetZ = z;
        ZScaleTranslateTransform.OffsetZ = z * view.ZScaleTransform.ScaleZ - z;
        OriginalZValue = z;
    }

    /// <summary>Grows the item from 0 to the layer's waypoint scale over 0.1 s.</summary>
    public void Show()
    {
        DoubleAnimation grow = new DoubleAnimation(0d, _layer.WaypointScale, new Duration(TimeSpan.FromSeconds(0.1))) { FillBehavior = FillBehavior.Stop };
        ScaleTransform.BeginAnimation(ScaleTransform3D.ScaleXProperty, grow);
        ScaleTransform.BeginAnimation(ScaleTransform3D.ScaleYProperty, grow);
        ScaleTransform.BeginAnimation(ScaleTransform3D.ScaleZProperty, grow);
        Scale = _layer.WaypointScale;
    }

    public void SetStatus(WaypointStatus status)
    {
        Status = status;
    }

    /// <summary>True when the visual is this item's visual or lies inside it.</summary>
    public bool ContainsVisual(ModelVisual3D visual)
    {
        DependencyObject current = visual;
        while (current != null && !ReferenceEquals(current, Model3D))
        {
            current = VisualTreeHelper.GetParent(current);
        }
        return current != null;
    }
}

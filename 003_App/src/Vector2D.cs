/*
 * Immutable two-dimensional vector of doubles with component-wise arithmetic, dot product, length
 * and unit vector.
 */
using System;
using System.Windows;

public struct Vector2D
{
    public readonly double X;
    public readonly double Y;

    public Vector2D(Point p) : this(p.X, p.Y)
    {
    }

    public Vector2D(double x, double y)
    {
        X = x;
        Y = y;
    }

    public static Vector2D operator -(Vector2D p1, Vector2D p2)
    {
        return new Vector2D(p1.X - p2.X, p1.Y - p2.Y);
    }

    public static Vector2D operator +(Vector2D p1, Vector2D p2)
    {
        return new Vector2D(p2.X + p1.X, p2.Y + p1.Y);
    }

    public static Vector2D operator *(Vector2D p1, double scaleFactor)
    {
        return new Vector2D(p1.X * scaleFactor, p1.Y * scaleFactor);
    }

    public static Vector2D operator /(Vector2D p1, double scaleFactor)
    {
        // Division by zero follows double rules, giving infinities or NaN rather than throwing.
        return new Vector2D(p1.X / scaleFactor, p1.Y / scaleFactor);
    }

    public static implicit operator Point(Vector2D p)
    {
        // Each component is cast to int, truncating toward zero, so (2.7, -1.6) becomes Point (2,
        // -1).
        return new Point((int)p.X, (int)p.Y);
    }

    public static double Dot(Vector2D p1, Vector2D p2)
    {
        return p1.X * p2.X + p1.Y * p2.Y;
    }

    public Vector2D Normalized()
    {
        // Divides by Length, so (3, 4) becomes (0.6, 0.8); a zero vector gives NaN components.
        return this / Length;
    }

    public double LengthSquared()
    {
        // For (3, 4) this gives 25; Length takes the square root of the same sum, giving 5.
        return Math.Pow(X, 2) + Math.Pow(Y, 2);
    }

    public double Length
    {
        get
        {
            var x2 = Math.Pow(X, 2);
            var y2 = Math.Pow(Y, 2);
            return Math.Sqrt(x2 + y2);
        }
    }

    public override string ToString()
    {
        return string.Format("x: {0} y: {1}", X, Y);
    }
}

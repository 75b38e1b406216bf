// Stand-in for Silverlight's brushes, colours, projections and shapes: values only, nothing is drawn.

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
    }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        /// <summary>
        /// This is a plain property here, while Silverlight backs it with ColorProperty so it can
        /// be bound or animated.
        /// </summary>
        public Color Color { get; set; }
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
    }

    public abstract class ImageSource : DependencyObject { }

    public abstract class Transform : DependencyObject { }

    public abstract class Projection : DependencyObject { }

    public sealed class PlaneProjection : Projection
    {
        public double CenterOfRotationX { get; set; } = 0.5;
        public double CenterOfRotationY { get; set; } = 0.5;
        public double GlobalOffsetX { get; set; }
        public double GlobalOffsetY { get; set; }
        public double RotationX { get; set; }
        public double RotationY { get; set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
    }

    public sealed class Path : Shape { }
    public sealed class Ellipse : Shape { }
    public sealed class Rectangle : Shape { }

    public sealed class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
